/*
 * Lists, creates, resets and removes download credentials through one SupportOperationsService
 * built from the loaded SupportToolConfig. With no arguments it runs a numbered menu loop that
 * prompts for input and prints labelled, padded results. With arguments it runs the single command
 * named by the first argument and prints tab-separated or bare output. Both modes call the same
 * four async service methods on one service instance.
 */
using Privetec.ZenneRel.SupportLib;

var config = SupportToolConfig.Load();
// The using declaration disposes the service when the program ends, including the early return
// from menu option 0.
using var svc = new SupportOperationsService(config);

if (args.Length == 0)
{
    Console.WriteLine("\n  ZENNEREL Download Credential Manager v1.0\n");

    while (true)
    {
        Console.WriteLine("  1) List all credentials");
        Console.WriteLine("  2) Create credential");
        Console.WriteLine("  3) Reset password");
        Console.WriteLine("  4) Remove credential");
        Console.WriteLine("  0) Exit");
        Console.Write("\n  Select: ");

        // Trimming lets input such as " 1 " match case "1".
        var choice = Console.ReadLine()?.Trim();
        Console.WriteLine();

        switch (choice)
        {
            case "1":
            {
                var credentials = await svc.ListDownloadCredentialsAsync();
                Console.WriteLine($"  {credentials.Length} credential(s):");
                foreach (var cred in credentials)
                    Console.WriteLine($"    {cred.Username,-25} created {cred.CreatedAt:yyyy-MM-dd}");
                break;
            }
            case "2":
            {
                Console.Write("  Customer slug: ");
                // Missing input becomes an empty slug, which is passed on to the service
                // unchanged.
                var slug = Console.ReadLine()?.Trim() ?? "";
                var result = await svc.CreateDownloadCredentialAsync(slug);
                Console.WriteLine("  Username: " + result.Username);
                Console.WriteLine("  Password: " + result.Password);
                break;
            }
            case "3":
            {
                Console.Write("  Username: ");
                var username = Console.ReadLine()?.Trim() ?? "";
                var newPw = await svc.ResetDownloadPasswordAsync(username);
                Console.WriteLine("  New password: " + newPw);
                break;
            }
            case "4":
            {
                Console.Write("  Username: ");
                var username = Console.ReadLine()?.Trim() ?? "";
                var ok = await svc.RemoveDownloadCredentialAsync(username);
                Console.WriteLine(ok ? "  Removed." : "  Failed.");
                break;
            }
            case "0":
                // Returning from top-level statements ends the program and so ends the loop.
                return;
            default:
                Console.WriteLine("  Invalid.");
                break;
        }

        Console.WriteLine();
    }
}
else
{
    // Lowercasing lets "LIST" match "list". The second argument, or "" if absent, goes to create
    // as the customer slug and to reset and remove as the username.
    var command = args[0].ToLower();
    var username = args.Length > 1 ? args[1] : "";

    switch (command)
    {
        case "list":
        {
            var credentials = await svc.ListDownloadCredentialsAsync();
            foreach (var cred in credentials)
                Console.WriteLine($"{cred.Username}\t{cred.CreatedAt:yyyy-MM-dd}");
            break;
        }
        case "create":
        {
            var result = await svc.CreateDownloadCredentialAsync(username);
            Console.WriteLine(result.Username + "\t" + result.Password);
            break;
        }
        case "reset":
        {
            var newPw = await svc.ResetDownloadPasswordAsync(username);
            Console.WriteLine(newPw);
            break;
        }
        case "remove":
        {
            var ok = await svc.RemoveDownloadCredentialAsync(username);
            Console.WriteLine(ok ? "removed" : "failed");
            break;
        }
        default:
            // Any unrecognised command prints usage and exits without calling the service.
            Console.WriteLine("Usage: zennerel-download-manager [list|create|reset|remove] [username]");
            break;
    }
}
