/*
 * Checks the assembled startup configuration by having each section check add plain-text messages
 * to one shared list, then logging and throwing a single time with every message numbered.
 * Validate runs the node, database and logging checks in that order. None of the checks throws on
 * its own, so one run reports every problem at once. The thrown exception carries both the joined
 * text and the separate messages.
 */
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Infrastructure.Configuration;

/// <summary>
/// Validates the assembled <see cref="ZenneRelConfig"/> at startup.
/// Throws <see cref="ConfigurationValidationException"/> if any
/// required field is missing or a value is out of range.
/// </summary>
public sealed class ZenneRelConfigValidator
{
    private readonly ILogger<ZenneRelConfigValidator> _logger;

    /// <summary>Initialises the validator.</summary>
    public ZenneRelConfigValidator(ILogger<ZenneRelConfigValidator> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Validates <paramref name="config"/>. Logs each failure and
    /// throws if one or more validations fail.
    /// </summary>
    public void Validate(ZenneRelConfig config)
    {
        var failures = new List<string>();

        // The order of these calls sets the numbering in the final message, because each check
        // adds to the list and none of them stops the others.
        ValidateNode(config.Node, failures);
        ValidateDatabase(config.Database, failures);
        ValidateLogging(config.Logging, failures);

        if (failures.Count > 0)
        {
            // For two failures this gives "Configuration validation failed with 2 error(s):" and
            // then the lines "  [1] ..." and "  [2] ...", since numbering counts from one.
            var message = $"Configuration validation failed with {failures.Count} error(s):\n"
                + string.Join("\n", failures.Select((f, i) => $"  [{i + 1}] {f}"));

            _logger.LogError("{ValidationFailure}", message);
            throw new ConfigurationValidationException(message, failures);
        }

        _logger.LogInformation("Configuration validation passed.");
    }

    // ------------------------------------------------------------
    // Per-section validators
    // ------------------------------------------------------------

    private static void ValidateNode(NodeConfig node, List<string> failures)
    {
        if (string.IsNullOrWhiteSpace(node.NodeName))
        {
            failures.Add("node.node_name is required and must not be empty.");
        }

        // Both ends are inclusive, so 1024 and 65000 pass and 1023 fails.
        if (node.GrpcPortBase is < 1024 or > 65_000)
        {
            failures.Add(
                $"node.grpc_port_base must be between 1024 and 65000. "
                + $"Current value: {node.GrpcPortBase}.");
        }

        // Leave room for 11 service ports above the base.
        if (node.GrpcPortBase + 11 > 65535)
        {
            // This check only fires for a base above 65524, and any such base also fails the range
            // check above. For example, 65530 produces two messages.
            failures.Add(
                $"node.grpc_port_base ({node.GrpcPortBase}) + 11 service ports "
                + $"exceeds the maximum port number (65535).");
        }
    }

    /// <summary>
    /// Matching against this list ignores case, so "PostgreSQL" and "MSSQL" are accepted.
    /// </summary>
    private static readonly string[] ValidDbTypes = ["mssql", "postgresql", "mysql"];

    private static void ValidateDatabase(DatabaseConfig database, List<string> failures)
    {
        if (string.IsNullOrWhiteSpace(database.GlobalConnectionString))
        {
            failures.Add(
                "database.global_connection_string is required and must not be empty. "
                + "Set it in zennerel.config or via the ZENNEREL__DATABASE__GLOBAL_CONNECTION_STRING "
                + "environment variable.");
        }

        if (string.IsNullOrWhiteSpace(database.DbType))
        {
            failures.Add(
                "database.db_type is required. Must be one of: "
                + string.Join(", ", ValidDbTypes) + ".");
            // Returning here skips the supported-type check, so a blank db_type gives one message
            // rather than two.
            return;
        }

        if (!Array.Exists(ValidDbTypes,
            t => t.Equals(database.DbType, StringComparison.OrdinalIgnoreCase)))
        {
            failures.Add(
                $"database.db_type '{database.DbType}' is not supported. "
                + $"Must be one of: {string.Join(", ", ValidDbTypes)}.");
        }
    }

    private static void ValidateLogging(LoggingConfig logging, List<string> failures)
    {
        // A null MinLevel matches none of these names, because Equals returns false for null, so
        // it is reported as invalid. "information" in lowercase passes.
        string[] valid = ["Verbose", "Debug", "Information", "Warning", "Error", "Fatal"];
        if (!Array.Exists(valid,
            l => l.Equals(logging.MinLevel, StringComparison.OrdinalIgnoreCase)))
        {
            failures.Add(
                $"logging.min_level '{logging.MinLevel}' is not a valid Serilog log level. "
                + $"Must be one of: {string.Join(", ", valid)}.");
        }
    }
}

/// <summary>
/// Thrown by <see cref="ZenneRelConfigValidator"/> when one or more
/// required configuration values are missing or out of range.
/// </summary>
public sealed class ConfigurationValidationException : Exception
{
    /// <summary>All individual validation failure messages.</summary>
    public IReadOnlyList<string> Failures { get; }

    public ConfigurationValidationException(string message, IReadOnlyList<string> failures)
        : base(message)
    {
        // The list is kept as passed in, and the validator creates a fresh one on each Validate
        // call.
        Failures = failures;
    }
}
