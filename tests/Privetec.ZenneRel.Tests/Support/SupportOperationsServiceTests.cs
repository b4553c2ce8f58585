/*
 * Exercises the support service's download-credential and licence operations over real HTTP
 * against two locally hosted web apps. xUnit builds a new class instance for every test, so
 * InitializeAsync starts both apps and the service afresh, and every test begins with an empty
 * credential store. DisposeAsync tears everything down afterwards.
 */
using Microsoft.AspNetCore.Builder;
using Privetec.ZenneRel.Stubs;
using Privetec.ZenneRel.SupportLib;

namespace Privetec.ZenneRel.Tests.Support;

/// <summary>SupportOperationsService against the two stand-ins, each started here on a free 127.0.0.1 port.</summary>
public sealed class SupportOperationsServiceTests : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the operating system pick a free port.
    /// </summary>
    private readonly WebApplication _store = DownloadCredentialStore.Create("http://127.0.0.1:0");
    private readonly WebApplication _lvs = LicenseServer.Create("http://127.0.0.1:0");
    private SupportOperationsService _svc = null!;

    public async Task InitializeAsync()
    {
        await _store.StartAsync();
        await _lvs.StartAsync();
        // The URLs are read after both StartAsync calls, so the config gets the addresses the apps
        // are actually listening on.
        _svc = new SupportOperationsService(new SupportToolConfig
        {
            DownloadStoreEndpoint = _store.Urls.First(), LvsEndpoint = _lvs.Urls.First(), LvsApiKey = "test-key"
        });
    }

    public async Task DisposeAsync()
    {
        _svc.Dispose();
        await _store.DisposeAsync();
        await _lvs.DisposeAsync();
    }

    [Fact]
    public async Task Create_adds_the_slug_with_a_generated_password_and_list_shows_it()
    {
        var created = await _svc.CreateDownloadCredentialAsync("acme");
        var other = await _svc.CreateDownloadCredentialAsync("globex");

        Assert.Equal("acme", created.Username);
        Assert.Equal(20, created.Password.Length);
        Assert.NotEqual(created.Password, other.Password);
        // Exactly these two names come back in creation order, because this test's store started
        // empty.
        Assert.Equal(["acme", "globex"], (await _svc.ListDownloadCredentialsAsync()).Select(c => c.Username));
    }

    [Fact]
    public async Task Reset_returns_a_new_password_for_a_known_username_only()
    {
        var created = await _svc.CreateDownloadCredentialAsync("acme");

        var reset = await _svc.ResetDownloadPasswordAsync("acme");

        Assert.Equal(20, reset.Length);
        Assert.NotEqual(created.Password, reset);
        // An unknown username yields an empty string rather than an exception.
        Assert.Equal("", await _svc.ResetDownloadPasswordAsync("nobody"));
    }

    [Fact]
    public async Task Remove_takes_the_credential_out_once()
    {
        await _svc.CreateDownloadCredentialAsync("acme");

        Assert.True(await _svc.RemoveDownloadCredentialAsync("acme"));
        Assert.Empty(await _svc.ListDownloadCredentialsAsync());
        // A second removal of the same name reports false.
        Assert.False(await _svc.RemoveDownloadCredentialAsync("acme"));
    }

    [Fact]
    public async Task Licence_call_refused_by_the_licence_server_reports_the_refusal_and_returns_nothing()
    {
        var error = new StringWriter();
        var original = Console.Error;
        // The refusal is written to standard error, so it is captured here. The finally block
        // restores the original writer even if the assertion throws.
        Console.SetError(error);
        try
        {
            Assert.Empty(await _svc.ListActiveLicensesAsync());
        }
        finally
        {
            Console.SetError(original);
        }

        Assert.Contains("refused: 403", error.ToString());
        Assert.Contains("refuses every call", error.ToString());
    }
}
