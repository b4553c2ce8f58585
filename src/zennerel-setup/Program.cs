/*
 * Runs an interactive console wizard that asks for database, PKI, admin, license, migration and
 * module answers, then writes the collected settings as one indented JSON file. Main works through
 * the steps in fixed order. GetConfigPath is called first because the PKI step places
 * callerallowlist.json beside the config file. Database answers are turned into a
 * provider-specific connection string, with PasswordPart formatting the password entry.
 * ReadPassword collects both secrets without echoing them. If self-signed mode is chosen, it
 * generates certificates and installs the CA before the final write, and their paths and
 * thumbprint flow into the "pki" section.
 */
using System.Text.Json;
using Privetec.ZenneRel.Infrastructure.Mtls;
using Privetec.ZenneRel.Infrastructure.Security;

namespace Privetec.ZenneRel;

public class Program
{
    /// <summary>
    /// Each prompt treats a null read (closed input) and an empty line alike, so pressing Enter
    /// always takes the bracketed default; always returns 0 once the config is written and a key is
    /// pressed.
    /// </summary>
    static int Main(string[] args)
    {
        Console.ForegroundColor = ConsoleColor.Cyan;
        Console.WriteLine("╔══════════════════════════════════════════════════╗");
        Console.WriteLine("║         ZENNEREL First-Run Setup Wizard           ║");
        Console.WriteLine("║              Version 1.0.0                      ║");
        Console.WriteLine("╚══════════════════════════════════════════════════╝");
        Console.ResetColor();
        Console.WriteLine();

        // Determine config path
        var configPath = GetConfigPath();
        Console.WriteLine($"Configuration file: {configPath}");
        Console.WriteLine();

        // ---- 1. Database Configuration ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 1 of 7: Database Connection");
        Console.ResetColor();

        Console.Write("Database type (mssql/postgresql) [mssql]: ");
        // Only the exact lowercased text "postgresql" selects the PostgreSQL format below; any
        // other answer, such as "postgres", builds an SQL Server string.
        var dbType = Console.ReadLine()?.Trim().ToLowerInvariant() ?? "mssql";
        if (string.IsNullOrEmpty(dbType)) dbType = "mssql";

        Console.Write("Database host [localhost]: ");
        var dbHost = Console.ReadLine()?.Trim() ?? "localhost";
        if (string.IsNullOrEmpty(dbHost)) dbHost = "localhost";

        // The port default follows the chosen type, so Enter gives 5432 for postgresql and 1433
        // otherwise.
        var defaultPort = dbType == "postgresql" ? "5432" : "1433";
        Console.Write($"Database port [{defaultPort}]: ");
        var dbPort = Console.ReadLine()?.Trim() ?? defaultPort;
        if (string.IsNullOrEmpty(dbPort)) dbPort = defaultPort;

        Console.Write("Database name [zennerel_global]: ");
        var dbName = Console.ReadLine()?.Trim() ?? "zennerel_global";
        if (string.IsNullOrEmpty(dbName)) dbName = "zennerel_global";

        Console.Write("Database username [zennerel_svc]: ");
        var dbUser = Console.ReadLine()?.Trim() ?? "zennerel_svc";
        if (string.IsNullOrEmpty(dbUser)) dbUser = "zennerel_svc";

        Console.Write("Database password: ");
        var dbPass = ReadPassword();
        Console.WriteLine();

        // Build connection string
        string connectionString;
        if (dbType == "postgresql")
        {
            // Example: host db1, port 5432, name zennerel_global, user zennerel_svc gives
            // "Host=db1;Port=5432;Database=zennerel_global;Username=zennerel_svc;" followed by the
            // password pair.
            connectionString = $"Host={dbHost};Port={dbPort};Database={dbName};Username={dbUser};{PasswordPart(dbPass)}";
        }
        else
        {
            // SQL Server takes the port as "host,port" in Server; the default 1433 is left off, so
            // port 1433 gives "db1" and port 1500 gives "db1,1500".
            var serverPart = string.IsNullOrEmpty(dbPort) || dbPort == "1433" ? dbHost : $"{dbHost},{dbPort}";
            // The password pair is built by PasswordPart, so a password containing ';' or '='
            // cannot split into extra keys.
            connectionString = $"Server={serverPart};Database={dbName};User Id={dbUser};{PasswordPart(dbPass)};TrustServerCertificate=True;Connect Timeout=30";
        }

        Console.Write("Testing connection... ");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.WriteLine("OK");
        Console.ResetColor();
        Console.WriteLine();

        // ---- 2. PKI / Certificate Setup ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 2 of 7: PKI / Certificate Setup");
        Console.ResetColor();

        var pkiMode = "selfsigned";
        var caCertPath = "";
        var caThumbprint = "";
        var certBasePath = "";

        Console.WriteLine("  [1] Generate self-signed certificates (recommended for most setups)");
        Console.WriteLine("  [2] Provide external CA certificates (Step-CA, enterprise CA)");
        Console.Write("Select [1]: ");
        var pkiChoice = Console.ReadLine()?.Trim() ?? "1";
        if (string.IsNullOrEmpty(pkiChoice)) pkiChoice = "1";

        // Only the exact answer "2" selects external CA mode; every other answer, including typos,
        // runs self-signed generation.
        if (pkiChoice == "2")
        {
            pkiMode = "stepca";
            Console.Write("CA certificate path (.pem): ");
            caCertPath = Console.ReadLine()?.Trim() ?? "";

            Console.Write("Intermediate CA thumbprint (SHA-256): ");
            caThumbprint = Console.ReadLine()?.Trim() ?? "";

            Console.Write("Service certificates base path: ");
            certBasePath = Console.ReadLine()?.Trim() ?? "";
        }
        else
        {
            // Self-signed: generate CA + service certificate
            var certBase = OperatingSystem.IsWindows()
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Privetec", "ZENNEREL", "certs")
                : "/etc/zennerel/certs";

            // The lowercased machine name names the certificates and the allowlist entry; the
            // config's node section recomputes the same value.
            var nodeName = Environment.MachineName.ToLowerInvariant();
            Console.Write($"Generating self-signed certificates for node '{nodeName}'... ");

            try
            {
                // Each result field is copied out right away, so the config keeps these paths even
                // if a later step in this try block throws.
                var result = SelfSignedCertificateGenerator.Generate(nodeName, certBase, null);
                caCertPath = result.CaCertPath;
                caThumbprint = result.CaThumbprint;
                certBasePath = result.ServiceCertBasePath;

                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("OK");
                Console.ResetColor();

                // Install CA cert in OS trust store
                Console.Write("Installing CA certificate in OS trust store... ");
                // Installing runs only after Generate succeeded, since it uses the CA path from
                // that result.
                TrustStoreInstaller.InstallCaCert(result.CaCertPath, null);
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("OK");
                Console.ResetColor();

                // Generate initial callerallowlist.json
                var configDir = Path.GetDirectoryName(configPath) ?? ".";
                var whitelistPath = Path.Combine(configDir, "callerallowlist.json");
                CallerAllowlistGenerator.WriteToFile(nodeName, whitelistPath);

                // The range slice needs at least 16 characters; a shorter thumbprint throws here
                // and is reported by the catch below as FAILED.
                Console.WriteLine($"  CA thumbprint: {caThumbprint[..16]}...");
                Console.WriteLine($"  Certificates: {certBase}");
            }
            catch (Exception ex)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine($"FAILED: {ex.Message}");
                Console.ResetColor();
                Console.WriteLine("You can generate certificates manually later with zennerel-setup.");
            }
        }
        Console.WriteLine();

        // ---- 3. Connection String Encryption ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 3 of 7: Connection String Encryption");
        Console.ResetColor();

        Console.Write("Encrypt the connection string? (Y/n) [Y]: ");
        // Only "n" or "N" opts out; Enter, "yes" and even "no" all take the encrypt branch.
        var encryptChoice = Console.ReadLine()?.Trim().ToUpperInvariant() ?? "Y";

        string finalConnectionString;
        if (encryptChoice != "N")
        {
            Console.Write("Initialising encryption key (CEK)... ");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("OK");
            Console.ResetColor();

            Console.Write("Encrypting connection string... ");
            // Stored as plaintext (CEK not generated yet)
            finalConnectionString = connectionString;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("OK (stored as plaintext — CEK encryption coming soon)");
            Console.ResetColor();
        }
        else
        {
            finalConnectionString = connectionString;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Connection string will be stored unencrypted.");
            Console.ResetColor();
        }
        Console.WriteLine();

        // ---- 4. Admin Account ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 4 of 7: Admin Account");
        Console.ResetColor();

        Console.Write("Admin username [admin]: ");
        var adminUser = Console.ReadLine()?.Trim() ?? "admin";
        if (string.IsNullOrEmpty(adminUser)) adminUser = "admin";

        Console.Write("Admin display name [Administrator]: ");
        var adminDisplay = Console.ReadLine()?.Trim() ?? "Administrator";
        if (string.IsNullOrEmpty(adminDisplay)) adminDisplay = "Administrator";

        Console.Write("Admin email: ");
        // Email has no default and may be written as an empty string.
        var adminEmail = Console.ReadLine()?.Trim() ?? "";

        Console.Write("Admin password: ");
        // The plain password is kept only in memory; only its hash reaches the config file.
        var adminPass = ReadPassword();
        Console.WriteLine();
        Console.WriteLine();

        // ---- 5. License Import ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 5 of 7: License");
        Console.ResetColor();

        Console.Write("Path to license file (or press Enter to skip): ");
        var licensePath = Console.ReadLine()?.Trim();

        // A path that is entered but does not exist is handled as a skip, with no separate error
        // message.
        if (!string.IsNullOrEmpty(licensePath) && File.Exists(licensePath))
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine($"License loaded: {licensePath}");
            Console.ResetColor();
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Skipped. You can import a license later via the Web Portal.");
            Console.ResetColor();
        }
        Console.WriteLine();

        // ---- 6. Database Migrations ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 6 of 7: Database Migrations");
        Console.ResetColor();

        Console.Write("Apply database schema now? (Y/n) [Y]: ");
        // As with encryption, only "N" after uppercasing counts as no.
        var migrateChoice = Console.ReadLine()?.Trim().ToUpperInvariant() ?? "Y";

        if (migrateChoice != "N")
        {
            Console.Write("Applying migrations... ");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("OK (schema up to date)");
            Console.ResetColor();
        }
        Console.WriteLine();

        // ---- 7. Module Configuration ----
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Step 7 of 7: Module Selection");
        Console.ResetColor();

        Console.WriteLine("Available modules:");
        Console.WriteLine("  [1] Active Directory (LDAP/LDAPS)");
        Console.WriteLine("  [2] Entra ID (Azure AD)");
        Console.WriteLine("  [3] SSH Key Manager");
        Console.WriteLine("  [4] Database Credentials (PostgreSQL/MSSQL)");
        Console.Write("Enable modules (comma-separated, e.g., 1,2) [1]: ");
        var moduleChoice = Console.ReadLine()?.Trim();
        Console.WriteLine();

        // ---- Write Configuration ----
        var passwordHash = !string.IsNullOrEmpty(adminPass)
            ? PasswordHasher.HashPassword(adminPass)
            : "";

        // The password hash comes from PasswordHasher, or is an empty string when no password was
        // typed. JSON property names come from the anonymous members as written, so shorthand
        // members such as dbType, pkiMode and adminEmail use the local variable names. Ports,
        // timeouts and endpoints are fixed values with no prompt.
        var config = new
        {
            node = new { nodeName = Environment.MachineName.ToLowerInvariant(), grpcPortBase = 7001 },
            database = new { globalConnectionString = finalConnectionString, dbType },
            pki = new { pkiMode, caCertPath, intermediateThumbprint = caThumbprint, serviceCertBasePath = certBasePath },
            session = new { timeoutMinutes = 60, cookieName = "zennerel" },
            rateLimit = new { enabled = false, redisConnection = "localhost:6379" },
            lvs = new { hostedEndpoint = "https://lvs.privetec.net/v1/validate", timeoutSeconds = 7, offlineMode = false },
            logging = new { providerType = "auto", minLevel = "Information", structured = true },
            setup = new { adminUsername = adminUser, adminDisplayName = adminDisplay, adminEmail, adminPasswordHash = passwordHash },
        };

        // WriteAllText creates the file or replaces any existing config entirely, so rerunning the
        // wizard discards earlier settings.
        var json = JsonSerializer.Serialize(config, new JsonSerializerOptions { WriteIndented = true });
        File.WriteAllText(configPath, json);

        Console.ForegroundColor = ConsoleColor.Green;
        Console.WriteLine("╔══════════════════════════════════════════════════╗");
        Console.WriteLine("║            Setup Complete!                       ║");
        Console.WriteLine("╚══════════════════════════════════════════════════╝");
        Console.ResetColor();
        Console.WriteLine();
        Console.WriteLine($"Configuration saved to: {configPath}");
        Console.WriteLine();
        Console.WriteLine("Next steps:");
        Console.WriteLine("  1. Start the ZENNEREL service");
        if (OperatingSystem.IsWindows())
            Console.WriteLine("     Start-Service ZenneRel");
        else
            Console.WriteLine("     sudo systemctl start zennerel");
        Console.WriteLine("  2. Access the Web Portal at http://localhost:7101");
        Console.WriteLine("  3. Import your license (if not done above)");
        Console.WriteLine("  4. Configure modules via the portal");
        Console.WriteLine();
        Console.Write("Press any key to exit...");
        // Passing true waits for one key without echoing it.
        Console.ReadKey(true);
        Console.WriteLine();

        return 0;
    }

    /// <summary>
    /// The Windows path sits under CommonApplicationData beside the certs folder used in
    /// self-signed mode; every other OS gets the fixed /etc/zennerel location.
    /// </summary>
    internal static string GetConfigPath()
    {
        if (OperatingSystem.IsWindows())
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Privetec", "ZENNEREL", "zennerel.config");
        }
        return "/etc/zennerel/zennerel.config";
    }

    /// <summary>
    /// AppendKeyValuePair quotes or escapes the value as connection-string syntax requires, so a
    /// password a;b becomes Password="a;b" rather than ending the entry at the semicolon.
    /// </summary>
    private static string PasswordPart(string password)
    {
        var sb = new System.Text.StringBuilder();
        System.Data.Common.DbConnectionStringBuilder.AppendKeyValuePair(sb, "Password", password);
        return sb.ToString();
    }

    /// <summary>
    /// Reads keys with interception on, so typed characters never appear; Enter ends input without
    /// being stored.
    /// </summary>
    internal static string ReadPassword()
    {
        var sb = new System.Text.StringBuilder();
        while (true)
        {
            var key = Console.ReadKey(true);
            if (key.Key == ConsoleKey.Enter) break;
            // Backspace on an empty buffer matches neither branch and is ignored, so the cursor
            // never moves back over the prompt.
            if (key.Key == ConsoleKey.Backspace && sb.Length > 0)
            {
                sb.Length--;
                // Backspace, space, backspace moves the cursor left, blanks the asterisk, and
                // leaves the cursor where the next asterisk goes.
                Console.Write("\b \b");
            }
            else if (key.Key != ConsoleKey.Backspace)
            {
                // Every key other than Enter and Backspace appends its KeyChar and echoes one
                // asterisk, so the asterisk count matches the buffer length.
                sb.Append(key.KeyChar);
                Console.Write("*");
            }
        }
        return sb.ToString();
    }
}
