/*
 * Prints a DiagnosticReport from DiagnosticEngine.RunFullDiagnosticAsync, either as indented JSON
 * or as a coloured console summary. The engine is awaited once. The text path then walks the
 * report's Checks in list order, writing a coloured status tag, name, detail and optional
 * recommendation for each one. It ends with the overall status, the pass/warn/fail counts and a
 * one-line verdict chosen from those counts. Each colour change saves the current foreground
 * colour and restores it afterwards, so only the tag, status word or verdict is coloured.
 */
using Privetec.ZenneRel.Services.Diagnostics;

namespace Privetec.ZenneRel.Services.Diagnostics;

/// <summary>
/// Runs the health check diagnostic and prints results to the console
/// in a human-readable format. Suitable for support teams.
/// </summary>
public static class DiagnosticCli
{
    public static async Task RunAsync(
        DiagnosticEngine engine,
        bool jsonOutput,
        CancellationToken ct)
    {
        var report = await engine.RunFullDiagnosticAsync(ct);

        // JSON mode returns before any banner is written, so stdout holds nothing but the
        // serialized report.
        if (jsonOutput)
        {
            Console.WriteLine(System.Text.Json.JsonSerializer.Serialize(report,
                new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
            return;
        }

        // Human-readable output
        Console.WriteLine();
        Console.WriteLine("╔══════════════════════════════════════════════════════════╗");
        Console.WriteLine("║              ZENNEREL Health Check Diagnostic             ║");
        Console.WriteLine("╚══════════════════════════════════════════════════════════╝");
        Console.WriteLine();
        Console.WriteLine($"  Node:     {report.NodeName}");
        Console.WriteLine($"  Host:     {report.Hostname}");
        Console.WriteLine($"  Platform: {report.Platform}");
        Console.WriteLine($"  Time:     {report.Timestamp:yyyy-MM-dd HH:mm:ss} UTC");
        Console.WriteLine();

        foreach (var check in report.Checks)
        {
            // The discard arm covers any DiagnosticStatus value other than the three named ones,
            // giving "[????]" here and white text below.
            var icon = check.Status switch
            {
                DiagnosticStatus.Pass    => "[PASS]",
                DiagnosticStatus.Warning => "[WARN]",
                DiagnosticStatus.Fail    => "[FAIL]",
                _                        => "[????]",
            };

            // The colour is saved before the tag is coloured and restored right after it, so the
            // name and detail print in the console's own colour.
            var color = Console.ForegroundColor;
            Console.ForegroundColor = check.Status switch
            {
                DiagnosticStatus.Pass    => ConsoleColor.Green,
                DiagnosticStatus.Warning => ConsoleColor.Yellow,
                DiagnosticStatus.Fail    => ConsoleColor.Red,
                _                        => ConsoleColor.White,
            };

            Console.Write($"  {icon}");
            Console.ForegroundColor = color;
            // The name is left-aligned and padded to 25 characters so that details line up in a
            // column; a longer name is not cut and pushes its detail to the right.
            Console.Write($"  {check.Name,-25}");
            Console.WriteLine($"  {check.Detail}");

            // Only Warning and Fail entries can carry a recommendation, because the Pass factory
            // never sets one.
            if (check.Recommendation is not null)
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine($"         Recommendation: {check.Recommendation}");
                Console.ForegroundColor = color;
            }
        }

        Console.WriteLine();
        Console.WriteLine("  ────────────────────────────────────────────────");

        Console.Write("  Overall: ");
        // OverallStatus is a plain string matched literally; the engine sets "PASS", "WARNING" or
        // "FAIL", and the report's initial "UNKNOWN" falls to white.
        var summaryColor = report.OverallStatus switch
        {
            "PASS"    => ConsoleColor.Green,
            "WARNING" => ConsoleColor.Yellow,
            "FAIL"    => ConsoleColor.Red,
            _         => ConsoleColor.White,
        };

        var origColor = Console.ForegroundColor;
        Console.ForegroundColor = summaryColor;
        Console.Write(report.OverallStatus);
        Console.ForegroundColor = origColor;

        Console.WriteLine($"  ({report.PassedChecks} pass, {report.WarningChecks} warn, {report.FailedChecks} fail)");
        Console.WriteLine();

        // The verdict uses the same precedence as the engine: any failure outranks warnings, so 1
        // fail and 3 warn prints the FAIL line.
        if (report.FailedChecks > 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("  Action required: resolve FAIL items before proceeding.");
            Console.ForegroundColor = origColor;
        }
        else if (report.WarningChecks > 0)
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("  Warnings detected: review WARN items. System is functional.");
            Console.ForegroundColor = origColor;
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("  All checks passed. ZENNEREL is healthy.");
            Console.ForegroundColor = origColor;
        }
        Console.WriteLine();
    }
}
