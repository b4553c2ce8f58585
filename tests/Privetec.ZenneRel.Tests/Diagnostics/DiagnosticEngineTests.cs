using System.Net;
using System.Net.Sockets;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services.Diagnostics;

namespace Privetec.ZenneRel.Tests.Diagnostics;

public sealed class DiagnosticEngineTests
{
    [Fact]
    public async Task Port_checks_pass_for_a_listening_port_and_fail_for_a_closed_one()
    {
        // 7102 listens here; nothing listens on 7100 (the server's gRPC ports lie elsewhere).
        var listener = new TcpListener(IPAddress.Loopback, 7102);
        listener.Start();
        DiagnosticReport report;
        try
        {
            report = await new DiagnosticEngine(new ZenneRelConfig(), NullLogger<DiagnosticEngine>.Instance).RunFullDiagnosticAsync(default);
        }
        finally { listener.Stop(); }

        var management = report.Checks.Single(c => c.Name == "ZENNEREL Management (7102)");
        var grpc = report.Checks.Single(c => c.Name == "ZENNEREL gRPC (7100)");
        Assert.Equal((DiagnosticStatus.Pass, "127.0.0.1:7102 reachable"), (management.Status, management.Detail));
        Assert.Equal(DiagnosticStatus.Fail, grpc.Status);
        Assert.StartsWith("127.0.0.1:7100 unreachable", grpc.Detail);
        Assert.Equal("FAIL", report.OverallStatus);
        Assert.Equal(report.Checks.Count(c => c.Status == DiagnosticStatus.Fail), report.FailedChecks);
    }

    [Fact]
    public async Task Storage_free_space_is_read_on_the_mount_that_holds_the_directory()
    {
        // /dev/shm is a filesystem of its own, mounted beside the root one.
        var config = new ZenneRelConfig();
        config.Recordings.StorageBasePath = "/dev/shm";
        var report = await new DiagnosticEngine(config, NullLogger<DiagnosticEngine>.Instance).RunFullDiagnosticAsync(default);

        var freeGb = new DriveInfo("/dev/shm").AvailableFreeSpace / (1024 * 1024 * 1024);
        Assert.Matches($@"\D{freeGb} GB free", report.Checks.Single(c => c.Name == "Recording storage").Detail);
    }
}
