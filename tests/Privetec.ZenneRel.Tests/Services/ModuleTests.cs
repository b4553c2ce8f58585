/*
 * Tests the module manager with the packaged sample module. Installing the module starts a host
 * process tracked by ModuleProcessRegistry, and health checks, operations, disable and enable all
 * go through that process. The host finds its database through a config file named by the
 * ZENNEREL_CONFIG_PATH environment variable. That variable is process-wide, so the class joins the
 * ProcessEnvironment collection and each test clears it in finally. Other tests tamper with the
 * package to check refusal at install time, sign and co-sign a copy with fresh RSA keys, and run
 * ModuleTestHarness on the extracted assembly.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using Google.Protobuf;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.ModuleSdk;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>The sample module (tests/SampleModule, packed as an .rmod) installed and run, signed, and tested.</summary>
[Collection("ProcessEnvironment")]
public sealed class ModuleTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>
{
    private const string ModuleId = "sample.recording";
    /// <summary>
    /// Read once from the test output directory and shared by every test. Tests that alter the
    /// package work on a copy of these bytes.
    /// </summary>
    private static readonly byte[] SampleRmod = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "sample.recording-1.0.0.rmod"));
    /// <summary>
    /// One actor for the whole class, in the default tenant and with no roles set.
    /// </summary>
    private static readonly ActorContext Actor = new() { TenantId = "default", UserId = Guid.NewGuid().ToString(), DisplayName = "Tester" };

    /// <summary>
    /// Builds a manager that installs under basePath, so each test keeps its module files in its
    /// own temp directory.
    /// </summary>
    private ModuleManagerServiceImpl Modules(string basePath, ModuleProcessRegistry registry) => new(
        new ModuleRepository(db.Tenant), registry,
        new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig { NodeName = "node1" }, null!, NullLogger<AuditWriter>.Instance),
        new ModulesConfig { ModulesBasePath = basePath }, null, NullLogger<ModuleManagerServiceImpl>.Instance);

    [Fact]
    public async Task Installed_module_runs_in_its_host_process_answering_health_and_operations()
    {
        var dir = Directory.CreateTempSubdirectory("zennerel-modules-").FullName;
        var configPath = Path.Combine(dir, "zennerel.config");
        // A minimal config for the host: the fixture's connection string as the global PostgreSQL
        // database.
        File.WriteAllText(configPath, JsonSerializer.Serialize(new { database = new { globalConnectionString = db.ConnectionString, dbType = "postgresql" } }));
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", configPath);
        var registry = new ModuleProcessRegistry(NullLogger<ModuleProcessRegistry>.Instance);
        var modules = Modules(dir, registry);
        async Task<CheckModuleHealthResponse> Health() =>
            await modules.CheckModuleHealth(new CheckModuleHealthRequest { Actor = Actor, ModuleId = ModuleId }, null!);
        try
        {
            var installed = await modules.InstallModule(new InstallModuleRequest { Actor = Actor, RmodPackage = ByteString.CopyFrom(SampleRmod) }, null!);
            Assert.Equal(ZenneRelStatus.Ok, installed.Status);
            // After a successful install, the registry holds a live process for the default tenant
            // and the module id.
            Assert.True(registry.Get("default", ModuleId)!.IsAlive);

            var health = await Health();
            // The detail text shows that the host received the tenant id.
            Assert.Equal(("healthy", "Recording for tenant default."), (health.HealthStatus, health.Detail));
            var listed = Assert.Single((await modules.ListModules(new ListModulesRequest { Actor = Actor }, null!)).Modules);
            Assert.Equal((ModuleId, "healthy", true), (listed.ModuleId, listed.LastHealthStatus, listed.IsEnabled));

            foreach (var operation in new[] { ModuleOperationType.ModuleOpGrantAccess, ModuleOperationType.ModuleOpRevokeAccess })
            {
                var done = await modules.ExecuteModuleOperation(new ExecuteModuleOperationRequest
                    { Actor = Actor, ModuleId = ModuleId, Operation = operation, UserId = "alice", GrantId = Guid.NewGuid().ToString() }, null!);
                Assert.Equal((ZenneRelStatus.Ok, $"{operation} recorded for alice"), (done.Status, done.ActionSummary));
            }
            // Each request is read back as a JSON line from operations.log under
            // basePath/moduleId/version. The log proves that both operations reached the host with
            // the tenant attached.
            var asked = File.ReadAllLines(Path.Combine(dir, ModuleId, "1.0.0", "operations.log"))
                .Select(l => JsonSerializer.Deserialize<ModuleOperationRequest>(l)!)
                .Select(r => $"{r.OperationType} {r.UserId} {r.TenantId}");
            Assert.Equal(["ModuleOpGrantAccess alice default", "ModuleOpRevokeAccess alice default"], asked);

            // Disabling stops the host process, enabling starts it again.
            await modules.DisableModule(new DisableModuleRequest { Actor = Actor, ModuleId = ModuleId }, null!);
            // Health is called twice, once for the status code and once for the health string.
            // Both show that no process is running.
            Assert.Equal((ZenneRelStatus.NotFound, "not_running"), ((await Health()).Status, (await Health()).HealthStatus));
            Assert.Equal(ZenneRelStatus.Ok, (await modules.EnableModule(new EnableModuleRequest { Actor = Actor, ModuleId = ModuleId }, null!)).Status);
            Assert.Equal("healthy", (await Health()).HealthStatus);
        }
        finally
        {
            // Stops the host processes before the directory they run from is deleted.
            await registry.DisposeAsync();
            // Cleared so later tests in the collection don't pick up this temp config.
            Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
            Directory.Delete(dir, recursive: true);
        }
    }

    [Fact]
    public async Task A_module_whose_host_fails_to_start_is_not_left_installed()
    {
        var dir = Directory.CreateTempSubdirectory("zennerel-modules-").FullName;
        var configPath = Path.Combine(dir, "zennerel.config");
        // Invalid JSON makes the host fail, and the install must then report InternalError.
        File.WriteAllText(configPath, "{"); // the module host can't load its config and answers an error
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", configPath);
        var registry = new ModuleProcessRegistry(NullLogger<ModuleProcessRegistry>.Instance);
        var modules = Modules(dir, registry);
        var install = new InstallModuleRequest { Actor = Actor, RmodPackage = ByteString.CopyFrom(SampleRmod) };
        var uninstall = new UninstallModuleRequest { Actor = Actor, ModuleId = ModuleId };
        try
        {
            // Removes any earlier install so the first InstallModule below starts from a clean
            // state.
            await modules.UninstallModule(uninstall, null!); // this class's other test may have installed it
            Assert.Equal(ZenneRelStatus.InternalError, (await modules.InstallModule(install, null!)).Status);

            // With a valid config the same package installs, which shows that the failed attempt
            // left nothing installed.
            File.WriteAllText(configPath, JsonSerializer.Serialize(new { database = new { globalConnectionString = db.ConnectionString, dbType = "postgresql" } }));
            Assert.Equal(ZenneRelStatus.Ok, (await modules.InstallModule(install, null!)).Status);
        }
        finally
        {
            // Uninstall also runs in finally, so the module isn't left installed for the other
            // test.
            await modules.UninstallModule(uninstall, null!);
            await registry.DisposeAsync();
            Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
            Directory.Delete(dir, recursive: true);
        }
    }

    [Fact]
    public async Task Tampered_package_is_refused_at_install()
    {
        using var ms = new MemoryStream();
        ms.Write(SampleRmod);
        // In update mode the archive is rewritten into ms when it is disposed, and leaveOpen keeps
        // ms usable for ToArray.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Update, leaveOpen: true))
        {
            var dll = zip.GetEntry("ZenneRel.SampleModule.dll")!;
            using var s = dll.Open();
            // Overwrites the last byte of the assembly so that its checksum no longer matches the
            // package's.
            s.Seek(-1, SeekOrigin.End);
            s.WriteByte(0x42);
        }
        var dir = Directory.CreateTempSubdirectory("zennerel-modules-").FullName;
        await using var registry = new ModuleProcessRegistry(NullLogger<ModuleProcessRegistry>.Instance);

        var response = await Modules(dir, registry).InstallModule(
            new InstallModuleRequest { Actor = Actor, RmodPackage = ByteString.CopyFrom(ms.ToArray()) }, null!);

        Assert.Equal(ZenneRelStatus.ModuleError, response.Status);
        Assert.StartsWith("Assembly checksum mismatch.", response.ErrorDetail);
        // A refused install leaves the base directory empty.
        Assert.Empty(Directory.EnumerateFileSystemEntries(dir));
        Directory.Delete(dir);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Customer_signed_then_co_signed_module_validates_and_a_tampered_one_does_not(bool dev)
    {
        var rmod = Path.Combine(Directory.CreateTempSubdirectory("zennerel-sign-").FullName, "sample.rmod");
        File.WriteAllBytes(rmod, SampleRmod);
        using RSA customer = RSA.Create(2048), privetec = RSA.Create(2048);
        var signing = new ModuleSigningService();

        if (dev) signing.SignForDevelopment(rmod, "Acme", "fp-1", customer);
        else signing.SignForSubmission(rmod, "Acme", "fp-1", customer);
        // A customer signature alone fails validation.
        Assert.Equal("FAIL", signing.ValidateModule(rmod, "fp-1", privetec, customer).OverallResult);

        Assert.Equal("co-signed", signing.CoSignModule(rmod, privetec).Payload.SignatureType);
        var valid = signing.ValidateModule(rmod, "fp-1", privetec, customer);
        // If the check fails, the assertion message lists each check's name, status and detail.
        Assert.True(valid.OverallResult == "PASS", string.Join("; ", valid.Checks.Select(c => $"{c.Name}: {c.Status} {c.Detail}")));
        Assert.Contains(valid.Checks, c => c.Name == "Customer Signature" && c.Status == "pass");

        // Appending one byte after signing changes the package, and the Package Integrity check
        // catches the change.
        File.AppendAllText(rmod, "x");
        var tampered = signing.ValidateModule(rmod, "fp-1", privetec, customer);
        Assert.Equal("FAIL", tampered.OverallResult);
        Assert.Equal("fail", tampered.Checks.Single(c => c.Name == "Package Integrity").Status);
        Directory.Delete(Path.GetDirectoryName(rmod)!, recursive: true);
    }

    [Fact]
    public async Task Test_harness_runs_the_sample_module_through_grant_and_revoke()
    {
        var dir = Directory.CreateTempSubdirectory("zennerel-harness-").FullName;
        // Extracts the package so the harness loads the assembly from disk. The sample module
        // writes operations.log next to the assembly.
        using (var zip = new ZipArchive(new MemoryStream(SampleRmod))) zip.ExtractToDirectory(dir);

        var report = await new ModuleTestHarness(NullLogger<ModuleTestHarness>.Instance)
            .RunTestsAsync(Path.Combine(dir, "ZenneRel.SampleModule.dll"), "{}", CancellationToken.None);

        Assert.Equal(ModuleId, report.ModuleId);
        // Checks run in this order. Setup Validator ends in a warning, so the overall result is
        // WARNING rather than PASS.
        Assert.Equal(
            ["Assembly Load pass", "Interface Check pass", "Initialize pass", "Health Check pass", "Grant Access pass",
             "Revoke Access pass", "Shutdown pass", "Setup Validator warning"],
            report.Results.Select(r => $"{r.Name} {r.Status}"));
        Assert.Equal("WARNING", report.OverallResult);
        // One log line each for the grant and revoke calls.
        Assert.Equal(2, File.ReadAllLines(Path.Combine(dir, "operations.log")).Length);
        Directory.Delete(dir, recursive: true);
    }

    [Fact]
    public async Task Test_harness_fails_a_file_that_is_not_a_module()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "not an assembly");

        var report = await new ModuleTestHarness(NullLogger<ModuleTestHarness>.Instance).RunTestsAsync(file, "{}", CancellationToken.None);

        // The harness records a single test, the failed load, and no others.
        Assert.Equal(("FAIL", 1, 1), (report.OverallResult, report.Failed, report.TotalTests));
        File.Delete(file);
    }
}
