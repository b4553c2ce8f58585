/*
 * Runs a console tool for license management through SupportOperationsService: with no arguments
 * it loops over an interactive menu, and with arguments it runs a single command and exits. The
 * service is built from the loaded config, so a missing LVS API key is asked for and saved before
 * anything else. Both modes share that one service instance, which is disposed when Main returns.
 */
using Privetec.ZenneRel.SupportLib;
using System;
using System.Linq;
using System.Threading.Tasks;

class Program
{
	static async Task Main(string[] args)
	{
		var config = SupportToolConfig.Load();
		// An empty key is read from the console and saved, so this prompt appears only until a key
		// is stored.
		if (string.IsNullOrEmpty(config.LvsApiKey))
		{
			Console.Write("LVS API Key: ");
			config.LvsApiKey = Console.ReadLine()?.Trim() ?? "";
			config.Save();
		}

		using var ops = new SupportOperationsService(config);

		if (args.Length == 0)
		{
			Console.WriteLine("\n  ZENNEREL License Manager v1.0\n");
			while (true)
			{
				Console.WriteLine("  1) Search by org");
				Console.WriteLine("  2) List all active licenses");
				Console.WriteLine("  3) Generate license");
				Console.WriteLine("  4) Unbind license");
				Console.WriteLine("  5) Lookup by fingerprint");
				Console.WriteLine("  0) Exit");
				Console.Write("\n  Select: ");
				var choice = Console.ReadLine()?.Trim();
				Console.WriteLine();

				// A choice outside 0 to 5 matches no case, so the loop simply shows the menu
				// again.
				switch (choice)
				{
					case "1":
						Console.Write("  Org name: ");
						foreach (var r in await ops.SearchOrganizationsAsync((Console.ReadLine() ?? "").Trim()))
							Console.WriteLine($"    {r.OrgId,-15} {r.OrgName,-25} {r.Tier}");
						break;
					case "2":
						foreach (var r in await ops.ListActiveLicensesAsync())
							Console.WriteLine($"    {r.LicenseId[..12],-15} {r.OrgName,-25} {r.Tier,-12} expires {r.ExpiresAt:yyyy-MM-dd}");
						break;
					case "3":
						Console.Write("  Org ID: ");
						var orgId = (Console.ReadLine() ?? "").Trim();
						Console.Write("  Tier: ");
						var tier = Console.ReadLine()?.Trim();
						if (string.IsNullOrEmpty(tier)) tier = "Standard";
						Console.Write("  Max users: ");
						// TryParse leaves 0 on unparsable input, so blank text, non-numeric text
						// or a typed 0 all give 50 users; days fall back to 365 the same way.
						int.TryParse(Console.ReadLine(), out int maxUsers); if (maxUsers == 0) maxUsers = 50;
						Console.Write("  Days: ");
						int.TryParse(Console.ReadLine(), out int days); if (days == 0) days = 365;
						// The day count is sent as text with a "d" suffix, so 30 becomes "30d".
						var gen = await ops.GenerateLicenseAsync(new GenerateLicenseRequest { OrgId = orgId, Tier = tier, MaxUsers = maxUsers, ExpiresIn = $"{days}d" });
						Console.WriteLine($"  Generated: {gen.LicenseId} (fingerprint: {gen.Fingerprint})");
						break;
					case "4":
						Console.Write("  License ID: ");
						var id = (Console.ReadLine() ?? "").Trim();
						Console.Write("  Reason: ");
						var reason = Console.ReadLine()?.Trim() ?? "";
						Console.WriteLine(await ops.UnbindLicenseAsync(id, reason) ? "  Unbound." : "  Failed.");
						break;
					case "5":
						Console.Write("  Fingerprint: ");
						var fp = (Console.ReadLine() ?? "").Trim();
						var detail = await ops.GetLicenseByFingerprintAsync(fp);
						if (detail is not null) Console.WriteLine($"  {detail.LicenseId} | {detail.OrgName} | {detail.Tier} | bound={detail.IsBound}");
						else Console.WriteLine("  Not found.");
						break;
					case "0":
						return;
				}
				Console.WriteLine();
			}
		}
		else
		{
			// Matching ignores case, and every later argument is joined with single spaces, so
			// "search big org" looks up the two-word name "big org" without quoting.
			var cmd = args[0].ToLower();
			var rest = args.Length > 1 ? string.Join(" ", args[1..]) : "";
			switch (cmd)
			{
				case "search":
					foreach (var r in await ops.SearchOrganizationsAsync(rest))
						Console.WriteLine($"{r.OrgId}\t{r.OrgName}\t{r.Tier}");
					break;
				case "list":
					foreach (var r in await ops.ListActiveLicensesAsync())
						Console.WriteLine($"{r.LicenseId}\t{r.OrgName}\t{r.Tier}\t{r.ExpiresAt:yyyy-MM-dd}");
					break;
				// Any command other than search or list only prints this usage line.
				default:
					Console.WriteLine("Usage: zennerel-license-manager [search|list|generate|unbind|lookup]");
					break;
			}
		}
	}
}
