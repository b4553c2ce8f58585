using System.Reflection;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;

namespace Privetec.ZenneRel.ModuleHost;

/// <summary>
/// zennerel-module-host: runs one plug-in module for one tenant. ModuleHostProcess starts it with
/// --module-id, --tenant-id, --module-path, --entry-assembly and --entry-type; it loads the entry
/// type, initialises it with an SDK context over the server's database (the config that
/// ZENNEREL_CONFIG_PATH names), writes "ready" (or "error"), then answers one ModuleIpcMessage per
/// line on standard input with one on standard output. Logs go to standard error.
/// </summary>
internal static class Program
{
    private static readonly StreamWriter Ipc = new(Console.OpenStandardOutput()) { AutoFlush = true };

    private static void Send(string type, string payload = "") =>
        Ipc.WriteLine(JsonSerializer.Serialize(new ModuleIpcMessage { Type = type, Payload = payload }));

    public static async Task<int> Main(string[] args)
    {
        var opts = args.Chunk(2).ToDictionary(a => a[0], a => a[^1]);
        string moduleId = opts["--module-id"], tenantId = opts["--tenant-id"];
        Console.SetOut(Console.Error); // what the module prints stays out of the IPC channel

        using var logs = LoggerFactory.Create(b => b.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace));
        IModuleIntegration module;
        try
        {
            var config = new ZenneRelConfigLoader(logs.CreateLogger<ZenneRelConfigLoader>()).Load();
            var providers = new DatabaseProviderFactory(logs.CreateLogger<DatabaseProviderFactory>());
            const string plaintext = "ENC:PLAINTEXT:";
            var globalCs = config.Database.GlobalConnectionString;
            var globalOptions = new DbContextOptionsBuilder<GlobalDbContext>();
            providers.ConfigureProvider(globalOptions, globalCs.StartsWith(plaintext) ? globalCs[plaintext.Length..] : globalCs, config.Database.DbType);
            var repo = new ModuleRepository(new TenantDbContextFactory(
                new TenantConnectionResolver(config, new PooledDbContextFactory<GlobalDbContext>(globalOptions.Options),
                    logs.CreateLogger<TenantConnectionResolver>()),
                providers, config));

            var assembly = Assembly.LoadFrom(Path.Combine(opts["--module-path"], opts["--entry-assembly"]));
            module = (IModuleIntegration)Activator.CreateInstance(assembly.GetType(opts["--entry-type"], throwOnError: true)!)!;
            await module.InitializeAsync(new SdkContext(moduleId, tenantId,
                new ModuleConfigReaderProxy(repo, moduleId, tenantId),
                new ModuleLoggerProxy(repo, logs.CreateLogger("module"), moduleId, tenantId)), CancellationToken.None);
        }
        catch (Exception ex)
        {
            Send("error", ex.Message);
            return 1;
        }
        Send("ready");

        while (Console.In.ReadLine() is { } line)
        {
            var message = JsonSerializer.Deserialize<ModuleIpcMessage>(line)!;
            try
            {
                switch (message.Type)
                {
                    case "health":
                        Send("health", JsonSerializer.Serialize(await module.CheckHealthAsync(CancellationToken.None)));
                        break;
                    case "execute":
                        var request = JsonSerializer.Deserialize<ModuleOperationRequest>(message.Payload)!;
                        Send("result", JsonSerializer.Serialize(await module.ExecuteOperationAsync(request, CancellationToken.None)));
                        break;
                    case "shutdown":
                        await module.ShutdownAsync(CancellationToken.None);
                        Send("stopped");
                        return 0;
                    default:
                        Send("error", $"Unknown message type '{message.Type}'.");
                        break;
                }
            }
            catch (Exception ex)
            {
                Send("error", ex.Message);
            }
        }
        // The server closed the channel.
        await module.ShutdownAsync(CancellationToken.None);
        return 0;
    }
}

/// <summary>The module's view of the server: its ids, its configuration and its log.</summary>
internal sealed record SdkContext(string ModuleId, string TenantId, IModuleConfigReader Config, IModuleLogger Logger)
    : IModuleSdkContext;
