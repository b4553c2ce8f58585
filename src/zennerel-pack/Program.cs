/*
 * Provides a command-line front end with two subcommands, create and validate, attached to a root
 * command that receives the raw arguments. The create path reads four string options into a
 * PackageCreateOptions, passes it to PackageBuilder.CreateAsync and prints the path that call
 * returns. The validate path passes one positional file path to PackageValidator.ValidateAsync and
 * prints each failure reason. Both handlers report their outcome through context.ExitCode, 0 for
 * success and 1 for failure. The invocation's cancellation token is passed into both async calls.
 */
using System.CommandLine;
using Privetec.ZenneRel.Packaging;

namespace Zennerel.Pack;

/// <summary>
/// Command-line tool for creating and validating ZENNEREL update packages.
/// </summary>
internal class Program
{
    private static async Task<int> Main(string[] args)
    {
        // --- "create" subcommand ---
        Option<string> nameOption = new("--name", "Package name (e.g. zennerel-core)")
        {
            IsRequired = true
        };
        Option<string> versionOption = new("--version", "Package version (e.g. 1.0.0)")
        {
            IsRequired = true
        };
        // A default factory means --output is never null in the handler. For example, omitting it
        // yields "./dist/", and omitting --min-version yields "1.0.0".
        Option<string> outputOption = new(
            "--output",
            getDefaultValue: () => "./dist/",
            description: "Output directory where the .rppkg file will be written");
        Option<string> minVersionOption = new(
            "--min-version",
            getDefaultValue: () => "1.0.0",
            description: "Minimum installed ZENNEREL version required to apply this package");

        Command createCommand = new("create", """
            Create a skeleton .rppkg package.

            Phase 0: produces an unsigned package with a dummy stub component.
            Phase 3: produces a signed package containing real component binaries.

            Example:
              zennerel-pack create --name my-package --version 1.0.0 --output ./dist/
            """)
        {
            nameOption, versionOption, outputOption, minVersionOption
        };

        createCommand.SetHandler(async context =>
        {
            // The null-forgiving operators rely on the parser. The --name and --version options
            // are required, so parsing fails before this handler runs if either is missing, and
            // the other two options always have defaults.
            string name = context.ParseResult.GetValueForOption(nameOption)!;
            string version = context.ParseResult.GetValueForOption(versionOption)!;
            string outputDir = context.ParseResult.GetValueForOption(outputOption)!;
            string minVersion = context.ParseResult.GetValueForOption(minVersionOption)!;

            PackageBuilder builder = new();
            PackageCreateOptions options = new()
            {
                PackageName = name,
                Version = version,
                MinVersion = minVersion,
                OutputDirectory = outputDir
            };

            // Any exception from CreateAsync is caught here, including a cancellation exception.
            // It is written to standard error as its message only, and the exit code is set to 1.
            try
            {
                Console.WriteLine($"Creating package: {name} v{version}");
                Console.WriteLine($"Output directory: {outputDir}");
                Console.WriteLine($"Min version:      {minVersion}");
                Console.WriteLine();
                string outputPath = await builder.CreateAsync(options, context.GetCancellationToken());
                Console.WriteLine($"Package created: {outputPath}");
                Console.WriteLine();
                Console.WriteLine("[NOTE] This package is unsigned. Unsigned packages cannot be installed on production ZENNEREL instances. Package signing is added in Phase 3.");
                context.ExitCode = 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Error: {ex.Message}");
                context.ExitCode = 1;
            }
        });

        // --- "validate" subcommand ---
        Argument<string> packagePathArgument = new(
            "package-path",
            "Path to the .rppkg file to validate");

        Command validateCommand = new("validate", """
            Validate an existing .rppkg package.

            Checks: ZIP integrity, manifest presence and parse, component checksums, signature placeholder.

            Exits 0 if valid; exits 1 if any validation check fails.
            """)
        {
            packagePathArgument
        };

        // A validation failure comes back inside the result object, so this handler branches on it
        // instead of catching exceptions.
        validateCommand.SetHandler(async context =>
        {
            string packagePath = context.ParseResult.GetValueForArgument(packagePathArgument);

            PackageValidator validator = new();
            PackageValidationResult result = await validator.ValidateAsync(
                packagePath, context.GetCancellationToken());

            // IsValid alone decides the exit code. Each entry in FailureReasons goes to standard
            // error on its own indented line, so a result with two reasons prints three lines in
            // total.
            if (result.IsValid)
            {
                Console.WriteLine($"[OK] Package is valid: {packagePath}");
                context.ExitCode = 0;
            }
            else
            {
                Console.Error.WriteLine($"[FAIL] Package validation failed: {packagePath}");
                foreach (string reason in result.FailureReasons)
                {
                    Console.Error.WriteLine($"  - {reason}");
                }

                context.ExitCode = 1;
            }
        });

        // --- Root command and standard options ---
        RootCommand rootCommand = new("""
            zennerel-pack -- ZENNEREL package builder

            Builds and validates .rppkg update packages for ZENNEREL.
            Phase 0: skeleton implementation with unsigned packages.
            """)
        {
            createCommand,
            validateCommand
        };

        // InvokeAsync parses the arguments, selects the matching subcommand, runs its handler and
        // returns the ExitCode that handler set.
        return await rootCommand.InvokeAsync(args);
    }
}
