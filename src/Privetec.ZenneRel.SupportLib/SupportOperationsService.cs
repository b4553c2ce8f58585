using System.Net.Http.Json;
using System.Security.Cryptography;

namespace Privetec.ZenneRel.SupportLib;

/// <summary>
/// Support operations behind the consoles: download credentials in the download server's
/// credential store, and licences through the licence server's admin API (with the LVS API key).
/// A call the server refuses, or cannot be reached for, is reported on standard error and ends in
/// an empty result (no rows, false, null or empty strings).
/// </summary>
public sealed class SupportOperationsService : IDisposable
{
    private const string PasswordChars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
    private const int PasswordLength = 20;

    private readonly HttpClient _downloads;
    private readonly HttpClient _lvs;

    public SupportOperationsService(SupportToolConfig config)
    {
        _downloads = new HttpClient { BaseAddress = new Uri(config.DownloadStoreEndpoint.TrimEnd('/') + "/") };
        _lvs = new HttpClient { BaseAddress = new Uri(config.LvsEndpoint.TrimEnd('/') + "/") };
        _lvs.DefaultRequestHeaders.TryAddWithoutValidation("X-Api-Key", config.LvsApiKey);
    }

    // ── Download credentials ────────────────────────────────────────

    public async Task<DownloadCredential[]> ListDownloadCredentialsAsync()
    {
        using var response = await SendAsync(_downloads, HttpMethod.Get, "credentials");
        return response is null ? [] : await response.Content.ReadFromJsonAsync<DownloadCredential[]>() ?? [];
    }

    /// <summary>Creates the credential for a customer slug (the slug is its username) with a generated password.</summary>
    public async Task<DownloadCredentialResult> CreateDownloadCredentialAsync(string customerSlug)
    {
        var password = GeneratePassword();
        using var response = await SendAsync(_downloads, HttpMethod.Post, "credentials",
            new { Username = customerSlug, Password = password });
        return response is null ? new() : new() { Username = customerSlug, Password = password };
    }

    /// <summary>Sets a new generated password and returns it.</summary>
    public async Task<string> ResetDownloadPasswordAsync(string username)
    {
        var password = GeneratePassword();
        using var response = await SendAsync(_downloads, HttpMethod.Put,
            "credentials/" + Uri.EscapeDataString(username), new { Password = password });
        return response is null ? string.Empty : password;
    }

    public async Task<bool> RemoveDownloadCredentialAsync(string username)
    {
        using var response = await SendAsync(_downloads, HttpMethod.Delete, "credentials/" + Uri.EscapeDataString(username));
        return response is not null;
    }

    // ── Licences (LVS admin API) ────────────────────────────────────

    public async Task<OrganizationSummary[]> SearchOrganizationsAsync(string orgName)
    {
        using var response = await SendAsync(_lvs, HttpMethod.Get, "v1/admin/organizations?name=" + Uri.EscapeDataString(orgName));
        return response is null ? [] : await response.Content.ReadFromJsonAsync<OrganizationSummary[]>() ?? [];
    }

    public async Task<LicenseSummary[]> ListActiveLicensesAsync()
    {
        using var response = await SendAsync(_lvs, HttpMethod.Get, "v1/admin/licenses?status=active");
        return response is null ? [] : await response.Content.ReadFromJsonAsync<LicenseSummary[]>() ?? [];
    }

    public async Task<GenerateLicenseResult> GenerateLicenseAsync(GenerateLicenseRequest request)
    {
        using var response = await SendAsync(_lvs, HttpMethod.Post, "v1/admin/licenses", request);
        return response is null ? new() : await response.Content.ReadFromJsonAsync<GenerateLicenseResult>() ?? new();
    }

    public async Task<bool> UnbindLicenseAsync(string licenseId, string reason)
    {
        using var response = await SendAsync(_lvs, HttpMethod.Post,
            $"v1/admin/licenses/{Uri.EscapeDataString(licenseId)}/unbind", new { Reason = reason });
        return response is not null;
    }

    public async Task<LicenseDetail?> GetLicenseByFingerprintAsync(string fingerprint)
    {
        using var response = await SendAsync(_lvs, HttpMethod.Get, "v1/admin/licenses/by-fingerprint/" + Uri.EscapeDataString(fingerprint));
        return response is null ? null : await response.Content.ReadFromJsonAsync<LicenseDetail>();
    }

    public void Dispose()
    {
        _downloads.Dispose();
        _lvs.Dispose();
    }

    private static string GeneratePassword() => RandomNumberGenerator.GetString(PasswordChars, PasswordLength);

    /// <summary>Sends a call; returns the response when it succeeded, else reports why on standard error and returns null.</summary>
    private static async Task<HttpResponseMessage?> SendAsync(HttpClient http, HttpMethod method, string path, object? body = null)
    {
        using var request = new HttpRequestMessage(method, path) { Content = body is null ? null : JsonContent.Create(body) };
        try
        {
            var response = await http.SendAsync(request);
            if (response.IsSuccessStatusCode)
                return response;
            Console.Error.WriteLine($"  {method} {http.BaseAddress}{path} refused: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            response.Dispose();
        }
        catch (HttpRequestException ex)
        {
            Console.Error.WriteLine($"  {method} {http.BaseAddress}{path} failed: {ex.Message}");
        }
        return null;
    }
}
