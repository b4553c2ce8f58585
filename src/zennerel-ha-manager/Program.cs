using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.Data;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.HaManager;

// zennerel-ha-manager: HaManagerCli over this node's config and the global database. No arguments
// run the menu; `status`, `add-node --host H [--port P] [--role R]`, `remove-node --name N` and
// `failover-test` run one command.
using var logs = LoggerFactory.Create(b => b.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace).SetMinimumLevel(LogLevel.Warning));
var config = new ZenneRelConfigLoader(logs.CreateLogger<ZenneRelConfigLoader>()).Load();

// As the server does, the connection string is used as written apart from an ENC:PLAINTEXT: marker.
var connectionString = new EncryptedConfigValueParser(CekManager.Create(logs.CreateLogger<CekManager>()),
    logs.CreateLogger<EncryptedConfigValueParser>()).Parse(config.Database.GlobalConnectionString);
var options = new DbContextOptionsBuilder<GlobalDbContext>();
new DatabaseProviderFactory(logs.CreateLogger<DatabaseProviderFactory>()).ConfigureProvider(options, connectionString, config.Database.DbType);
var nodes = new NodeRepository(new PooledDbContextFactory<GlobalDbContext>(options.Options));

var election = new LeaderElectionService(new InMemoryCacheProvider(), config.Node, logs.CreateLogger<LeaderElectionService>());
var controller = new HaControllerService(election, nodes,
    new VipFailoverService(election, config.Cluster, logs.CreateLogger<VipFailoverService>()),
    new ClusterSafetyService(election, logs.CreateLogger<ClusterSafetyService>()),
    config, logs.CreateLogger<HaControllerService>());
var cli = new HaManagerCli(controller, new HaAgentService(election, nodes, config, logs.CreateLogger<HaAgentService>()),
    logs.CreateLogger<HaManagerCli>());

if (args.Length == 0)
{
    await cli.RunInteractiveAsync(CancellationToken.None);
    return;
}
// "--key value" pairs after the command.
var commandArgs = new Dictionary<string, string>();
for (var i = 1; i + 1 < args.Length; i += 2)
    commandArgs[args[i].TrimStart('-')] = args[i + 1];
await cli.RunCommandAsync(args[0], commandArgs, CancellationToken.None);
