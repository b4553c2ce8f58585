/*
 * Exercises a compiled module without the running host. It loads the assembly, creates the first
 * concrete IModuleIntegration type through its parameterless constructor, and drives that single
 * instance in order through initialization, a health check, a grant request, a revoke request and
 * shutdown. Initialization runs against an in-memory context that serves the supplied config JSON
 * and discards log calls. Each step turns exceptions into failed results instead of letting them
 * escape, and FinalizeReport folds the results into counts and one verdict. A failed load or
 * initialization ends the run early, because the later calls need a loaded, initialized instance.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services.ModuleSdk;

// ============================================================================
// MODULE TEST HARNESS — Validates module assemblies without running the Core
//
// Use cases:
//   - Development pre-flight: "does my module implement the interface correctly?"
//   - CI/CD gate: "can this module be submitted for Privetec review?"
//   - Sanity check: "does the module expose all required entry points?"
//
// The harness tests:
//   1. Assembly loads (public type inspection)
//   2. IModuleIntegration is implemented
//   3. ModuleId is non-empty
//   4. InitializeAsync with mock config completes without error
//   5. CheckHealthAsync returns a valid ModuleHealthResult
//   6. Execute grant/revoke cycle
//   7. ShutdownAsync cleans up without exception
//   8. A setup validator is present
// ============================================================================

/// <summary>
/// Module test harness — validates a module assembly against the interface contract.
/// </summary>
public sealed class ModuleTestHarness
{
    private readonly ILogger<ModuleTestHarness> _logger;

    public ModuleTestHarness(ILogger<ModuleTestHarness> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Run all tests against the module assembly at assemblyPath.
    /// Returns a detailed test report.
    /// </summary>
    public async Task<ModuleTestReport> RunTestsAsync(
        string assemblyPath,
        string configJson,
        CancellationToken ct)
    {
        var report = new ModuleTestReport { AssemblyPath = assemblyPath };

        // ── Test 1: Assembly load ─────────────────────────────────
        IModuleIntegration module;
        try
        {
            // Any exception from loading, type discovery or construction becomes the only result
            // and ends the run, since no other test can proceed without an instance.
            module = LoadModule(assemblyPath);
            report.Results.Add(TestResult.Pass("Assembly Load",
                $"Loaded {Path.GetFileName(assemblyPath)}"));
        }
        catch (Exception ex)
        {
            report.Results.Add(TestResult.Fail("Assembly Load", ex.Message));
            return FinalizeReport(report); // Can't go further
        }

        // Read straight from the instance; an empty ModuleId is still recorded here and is flagged
        // separately by the interface check.
        report.ModuleId = module.ModuleId;

        // ── Test 2: Interface implementation ──────────────────────
        report.Results.Add(CheckInterface(module));

        // ── Test 3: InitializeAsync ───────────────────────────────
        var initResult = await TestInitializeAsync(module, configJson, ct);
        report.Results.Add(initResult);

        // A failed initialization adds a second "Remaining Tests" failure and stops, so health,
        // grant, revoke, shutdown and the setup-validator check never run.
        if (!initResult.Passed)
        {
            report.Results.Add(TestResult.Fail("Remaining Tests",
                "Skipped — initialization failed."));
            return FinalizeReport(report);
        }

        // ── Test 4: Health check ──────────────────────────────────
        report.Results.Add(await TestHealthCheckAsync(module, ct));

        // ── Test 5: Grant/Revoke cycle ────────────────────────────
        report.Results.AddRange(await TestGrantRevokeCycleAsync(module, ct));

        // ── Test 6: Shutdown ──────────────────────────────────────
        report.Results.Add(await TestShutdownAsync(module, ct));

        // ── Test 7: Setup validator (optional) ────────────────────
        report.Results.Add(CheckSetupValidator(assemblyPath));

        return FinalizeReport(report);
    }

    // ── Test methods ─────────────────────────────────────────────

    private static IModuleIntegration LoadModule(string assemblyPath)
    {
        var assembly = Assembly.LoadFrom(assemblyPath);
        // Takes the first concrete match in the order GetTypes returns them, so with several
        // implementations only that one is tested; GetTypes throws if some types cannot load,
        // which the caller reports as a load failure.
        var type = assembly.GetTypes()
            .FirstOrDefault(t => typeof(IModuleIntegration).IsAssignableFrom(t)
                && !t.IsInterface && !t.IsAbstract)
            ?? throw new InvalidOperationException(
                $"No IModuleIntegration implementation found in assembly.");

        // Requires a public parameterless constructor; otherwise CreateInstance throws, which the
        // caller also catches.
        return (IModuleIntegration)(Activator.CreateInstance(type)
            ?? throw new InvalidOperationException($"Failed to create instance of {type.Name}"));
    }

    private static TestResult CheckInterface(IModuleIntegration module)
    {
        var issues = new List<string>();

        if (string.IsNullOrEmpty(module.ModuleId))
            issues.Add("ModuleId is null or empty");

        // Verify each required method is present (don't actually run)
        var type = module.GetType();
        // GetMethod with only a name searches public methods, so a member implemented only as an
        // explicit interface implementation is reported as not found.
        if (type.GetMethod("InitializeAsync") == null) issues.Add("InitializeAsync not found");
        if (type.GetMethod("ExecuteOperationAsync") == null) issues.Add("ExecuteOperationAsync not found");
        if (type.GetMethod("CheckHealthAsync") == null) issues.Add("CheckHealthAsync not found");
        if (type.GetMethod("ShutdownAsync") == null) issues.Add("ShutdownAsync not found");

        // All issues are joined into one failure detail, for example "ModuleId is null or empty;
        // ShutdownAsync not found".
        return issues.Count == 0
            ? TestResult.Pass("Interface Check", $"ModuleId: {module.ModuleId}, all methods present")
            : TestResult.Fail("Interface Check", string.Join("; ", issues));
    }

    private async Task<TestResult> TestInitializeAsync(
        IModuleIntegration module, string configJson, CancellationToken ct)
    {
        try
        {
            // A new mock context is built for each call, carrying the module's own id and the
            // caller's config JSON.
            var mockContext = new MockModuleSdkContext(module.ModuleId, configJson);
            await module.InitializeAsync(mockContext, ct);
            return TestResult.Pass("Initialize", "InitializeAsync completed without error");
        }
        catch (Exception ex)
        {
            return TestResult.Fail("Initialize", ex.Message);
        }
    }

    private static async Task<TestResult> TestHealthCheckAsync(
        IModuleIntegration module, CancellationToken ct)
    {
        try
        {
            var health = await module.CheckHealthAsync(ct);
            // Only the exact status "healthy" passes; any other status becomes a warning, and only
            // a thrown exception is a failure.
            return health.Status == "healthy"
                ? TestResult.Pass("Health Check", health.Detail)
                : TestResult.Warning("Health Check",
                    $"Status: {health.Status} — {health.Detail}");
        }
        catch (Exception ex)
        {
            return TestResult.Fail("Health Check",
                $"CheckHealthAsync threw: {ex.Message} (must not throw — return Failed result instead)");
        }
    }

    private static async Task<List<TestResult>> TestGrantRevokeCycleAsync(
        IModuleIntegration module, CancellationToken ct)
    {
        var results = new List<TestResult>();

        // Test grant (with a dummy resource)
        try
        {
            // Each request uses newly generated GrantId and ResourceId values, a fixed test user
            // and an empty metadata object.
            var grantResult = await module.ExecuteOperationAsync(
                new ModuleOperationRequest
                {
                    OperationType = "ModuleOpGrantAccess",
                    GrantId = Guid.NewGuid().ToString(),
                    ResourceId = Guid.NewGuid().ToString(),
                    UserId = "test-user",
                    TenantId = "default",
                    ResourceMetadataJson = "{}"
                }, ct);

            // A returned failure is only a warning because the module answered without throwing; a
            // thrown exception is a failure. The revoke block below runs whatever the grant
            // outcome.
            results.Add(grantResult.Success
                ? TestResult.Pass("Grant Access", grantResult.ActionSummary)
                : TestResult.Warning("Grant Access",
                    $"Returned failure: {grantResult.ErrorDetail}"));
        }
        catch (Exception ex)
        {
            results.Add(TestResult.Fail("Grant Access", ex.Message));
        }

        // Test revoke
        try
        {
            var revokeResult = await module.ExecuteOperationAsync(
                new ModuleOperationRequest
                {
                    OperationType = "ModuleOpRevokeAccess",
                    GrantId = Guid.NewGuid().ToString(),
                    ResourceId = Guid.NewGuid().ToString(),
                    UserId = "test-user",
                    TenantId = "default",
                    ResourceMetadataJson = "{}"
                }, ct);

            results.Add(revokeResult.Success
                ? TestResult.Pass("Revoke Access", revokeResult.ActionSummary)
                : TestResult.Warning("Revoke Access",
                    $"Returned failure: {revokeResult.ErrorDetail}"));
        }
        catch (Exception ex)
        {
            results.Add(TestResult.Fail("Revoke Access", ex.Message));
        }

        return results;
    }

    private static async Task<TestResult> TestShutdownAsync(
        IModuleIntegration module, CancellationToken ct)
    {
        try
        {
            await module.ShutdownAsync(ct);
            return TestResult.Pass("Shutdown", "ShutdownAsync completed");
        }
        catch (Exception ex)
        {
            return TestResult.Fail("Shutdown", ex.Message);
        }
    }

    private static TestResult CheckSetupValidator(string assemblyPath)
    {
        try
        {
            // Loads the assembly from the same path again to search it separately from the module
            // instance; any exception, including a load error, becomes a warning, so this step
            // never fails the report.
            var assembly = Assembly.LoadFrom(assemblyPath);
            var validatorType = assembly.GetTypes()
                .FirstOrDefault(t => typeof(IModuleSetupValidator).IsAssignableFrom(t)
                    && !t.IsInterface && !t.IsAbstract);

            return validatorType != null
                ? TestResult.Pass("Setup Validator",
                    $"Found: {validatorType.Name}")
                : TestResult.Warning("Setup Validator",
                    "No IModuleSetupValidator found. Custom modules should implement setup validation.");
        }
        catch
        {
            return TestResult.Warning("Setup Validator", "Could not check for setup validator.");
        }
    }

    private static ModuleTestReport FinalizeReport(ModuleTestReport report)
    {
        report.TotalTests = report.Results.Count;
        report.Passed = report.Results.Count(r => r.Status == "pass");
        report.Warnings = report.Results.Count(r => r.Status == "warning");
        report.Failed = report.Results.Count(r => r.Status == "fail");
        // Example: 7 passes, 1 warning and 0 failures give "WARNING"; a single failure anywhere
        // gives "FAIL" regardless of how many passed.
        report.OverallResult = report.Failed > 0 ? "FAIL"
            : report.Warnings > 0 ? "WARNING" : "PASS";
        return report;
    }
}

// ────────────────────────────── Mock SDK Context ────────────────────────────

/// <summary>
/// Minimal SDK context for module testing without a live Core connection.
/// Returns the provided config JSON and discards log output.
/// </summary>
internal sealed class MockModuleSdkContext : IModuleSdkContext
{
    public string ModuleId { get; }
    /// <summary>
    /// Every test run sees this fixed tenant.
    /// </summary>
    public string TenantId => "test-tenant";
    public IModuleConfigReader Config { get; }
    public IModuleLogger Logger { get; }

    public MockModuleSdkContext(string moduleId, string configJson)
    {
        ModuleId = moduleId;
        Config = new MockConfigReader(configJson);
        Logger = new MockLogger();
    }
}

internal sealed class MockConfigReader : IModuleConfigReader
{
    private readonly string _json;
    public MockConfigReader(string json) { _json = json; }
    public Task<string> GetConfigJsonAsync(CancellationToken ct) => Task.FromResult(_json);
    public Task<string> GetStringAsync(string keyPath, CancellationToken ct)
    {
        try
        {
            var doc = JsonDocument.Parse(_json);
            // keyPath is matched only as a top-level property name, so a dotted path such as "a.b"
            // is not walked; a missing key, a non-string value (GetString throws and is caught) or
            // unparsable JSON all give null.
            return Task.FromResult(doc.RootElement.TryGetProperty(keyPath, out var val)
                ? val.GetString() : null);
        }
        catch { return Task.FromResult<string?>(null); }
    }
}

internal sealed class MockLogger : IModuleLogger
{
    /// <summary>
    /// All four levels are no-ops, so nothing a module logs during the test reaches any output.
    /// </summary>
    public void Debug(string message, string? contextJson = null, string? grantId = null) { }
    public void Info(string message, string? contextJson = null, string? grantId = null) { }
    public void Warning(string message, string? contextJson = null, string? grantId = null) { }
    public void Error(string message, string? contextJson = null, string? grantId = null) { }
}

// ────────────────────────────── Test Report ────────────────────────────

/// <summary>Complete test harness report for a module assembly.</summary>
public sealed class ModuleTestReport
{
    public string AssemblyPath { get; init; } = "";
    /// <summary>
    /// Stays null when loading fails, since it is set only after an instance exists.
    /// </summary>
    public string? ModuleId { get; set; }
    public string OverallResult { get; set; } = "UNKNOWN";
    public List<TestResult> Results { get; } = [];
    public int TotalTests { get; set; }
    public int Passed { get; set; }
    public int Warnings { get; set; }
    public int Failed { get; set; }
}

public sealed class TestResult
{
    public string Name { get; init; } = "";
    public string Status { get; init; } = "";
    public string Detail { get; init; } = "";
    /// <summary>
    /// True only for "pass"; RunTestsAsync uses it to decide whether initialization succeeded, and
    /// TestInitializeAsync returns only pass or fail.
    /// </summary>
    public bool Passed => Status == "pass";

    public static TestResult Pass(string name, string detail) => new() { Name = name, Status = "pass", Detail = detail };
    public static TestResult Warning(string name, string detail) => new() { Name = name, Status = "warning", Detail = detail };
    public static TestResult Fail(string name, string detail) => new() { Name = name, Status = "fail", Detail = detail };
}
