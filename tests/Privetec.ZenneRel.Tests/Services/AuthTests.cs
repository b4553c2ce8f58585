/*
 * Exercises AuthServiceImpl end to end against a migrated PostgreSQL tenant database. Each test
 * creates a fresh user through UserRepository, signs in through Authenticate or the portal
 * controller, and then checks the session, MFA, lockout or revocation outcome. The constructor
 * wires one AuthServiceImpl per test instance from real repositories, a JWT signing key manager
 * that keeps its keys in a temp directory, and one InMemoryCacheProvider handed to both
 * PreAuthStore and the service. Random usernames let tests share the database fixture without
 * colliding.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>Password and MFA login, lockout, session validation and revocation, against PostgreSQL.</summary>
public sealed class AuthTests : IClassFixture<MigratedDatabase>, IDisposable
{
    /// <summary>
    /// CreateUserAsync hashes this password for every user, so LoginAsync's default argument is
    /// always the correct password.
    /// </summary>
    private const string Password = "S3cret!pass";
    private readonly MigratedDatabase _db;
    /// <summary>
    /// Each test instance gets a fresh temp directory for JwtSigningKeyManager, and Dispose deletes
    /// it again.
    /// </summary>
    private readonly string _keyDir = Directory.CreateTempSubdirectory("zennerel-jwt-").FullName;
    private readonly UserRepository _users;
    private readonly AuthServiceImpl _auth;

    public AuthTests(MigratedDatabase db)
    {
        _db = db;
        _users = new UserRepository(db.Tenant, NullLogger<UserRepository>.Instance);
        // Three failures lock an account. The lockout test depends on this exact number: it sends
        // three wrong passwords and expects the fourth attempt to report account_locked.
        var authConfig = new AuthConfig { MaxFailedLoginAttempts = 3 };
        var keys = new JwtSigningKeyManager(authConfig, NullLogger<JwtSigningKeyManager>.Instance, _keyDir);
        // This blocks synchronously because a constructor can't await. The keys must exist before
        // SessionTokenService signs or checks a token.
        keys.InitialiseAsync().GetAwaiter().GetResult();
        // The same cache instance is handed to PreAuthStore and to AuthServiceImpl.
        var cache = new InMemoryCacheProvider();
        _auth = new AuthServiceImpl(_users, new MfaRepository(db.Tenant),
            new PreAuthStore(cache, authConfig, NullLogger<PreAuthStore>.Instance),
            new SessionTokenService(keys, authConfig, NullLogger<SessionTokenService>.Instance),
            KekManager.Create(NullLogger<KekManager>.Instance), cache,
            new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig(), null!, NullLogger<AuditWriter>.Instance),
            authConfig, NullLogger<AuthServiceImpl>.Instance);
    }

    public void Dispose() => Directory.Delete(_keyDir, recursive: true);

    private async Task<PamUser> CreateUserAsync(params string[] roles)
    {
        // The username is "u" plus the first 8 hex characters of a new GUID.
        var user = new PamUser { Username = "u" + Guid.NewGuid().ToString("N")[..8], DisplayName = "User", PasswordHash = PasswordHasher.HashPassword(Password) };
        await _users.CreateUserAsync(user, "default", default);
        // A role assignment that returns false fails the test here, rather than later in an
        // authorisation check.
        foreach (var role in roles) Assert.True(await _users.AssignRoleAsync(user.Id, role, "default", default));
        return user;
    }

    private Task<AuthenticateResponse> LoginAsync(PamUser user, string password = Password) =>
        _auth.Authenticate(new AuthenticateRequest { TenantId = "default", Username = user.Username, Password = password, IpAddress = "10.0.0.1" }, null!);

    /// <summary>
    /// Builds the caller identity the service checks permissions against. An actor with no roles is
    /// an ordinary user, which the unlock test uses to get a refusal.
    /// </summary>
    private static ActorContext Actor(PamUser user, params string[] roles) =>
        new() { TenantId = "default", UserId = user.Id.ToString(), Roles = { roles } };

    [Fact]
    public async Task Portal_login_without_mfa_sets_the_session_cookie_and_the_session_validates_with_roles()
    {
        var user = await CreateUserAsync("pam_admin");
        // The controller gets a bare DefaultHttpContext so the Set-Cookie header it writes can be
        // read back from Response.Headers.
        var portal = new PortalBffController(_auth, _users, new AccessRepository(_db.Tenant), new WorkflowRepository(_db.Tenant), null!, NullLogger<PortalBffController>.Instance)
        {
            ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext() },
        };

        var result = await portal.Login(new LoginRequest { Username = user.Username, Password = Password }, default);

        Assert.IsType<OkObjectResult>(result);
        var cookie = portal.Response.Headers.SetCookie.ToString();
        Assert.StartsWith("zennerel_session=", cookie);
        // Cuts the token from just after the cookie name up to the first ';', where the cookie
        // attributes begin. For example, "zennerel_session=abc; path=/" yields "abc".
        var token = cookie["zennerel_session=".Length..cookie.IndexOf(';')];
        var validated = await _auth.ValidateSession(new ValidateSessionRequest { SessionToken = token, TenantId = "default" }, null!);
        Assert.True(validated.Valid);
        Assert.Equal(user.Id.ToString(), validated.Actor.UserId);
        // The roles on the validated actor match the role assigned to the user in CreateUserAsync.
        Assert.Equal(["pam_admin"], validated.Actor.Roles);

        // A wrong password through the portal returns a 401 result instead of a cookie.
        Assert.IsType<UnauthorizedObjectResult>(await portal.Login(new LoginRequest { Username = user.Username, Password = "wrong" }, default));
    }

    /// <summary>RFC 4648 base32 without padding, as EnrolMfaMethod hands out the TOTP secret.</summary>
    private static byte[] FromBase32(string text)
    {
        const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        // Each character becomes its 5-bit index in the alphabet, left-padded, and the bit strings
        // are joined. For example, "A" is 00000 and "7" is 11111.
        var bits = string.Concat(text.TrimEnd('=').Select(c => Convert.ToString(alphabet.IndexOf(c), 2).PadLeft(5, '0')));
        // The bit string is split into whole bytes, and trailing bits that don't fill a byte are
        // dropped. For example, 16 characters give 80 bits, which is 10 bytes.
        return Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
    }

    [Fact]
    public async Task Login_with_an_enrolled_totp_method_needs_the_current_code()
    {
        var user = await CreateUserAsync();
        // Enrolment returns the TOTP secret in base32, and the test decodes it to compute codes
        // itself with TotpService.
        var enrol = await _auth.EnrolMfaMethod(new EnrolMfaMethodRequest { Actor = Actor(user), MethodType = MfaMethodType.MfaMethodTotp }, null!);
        var secret = FromBase32(enrol.TotpSecretB32);
        // Until the method is verified the password alone signs in.
        Assert.False((await LoginAsync(user)).MfaRequired);
        // A wrong code is refused and leaves the method unverified.
        Assert.Equal(ZenneRelStatus.Unauthenticated, (await _auth.VerifyMfaMethod(new VerifyMfaMethodRequest { Actor = Actor(user), MethodId = enrol.MethodId, Code = "000000" }, null!)).Status);
        // One instant is used throughout. The code for now is consumed by verification, and now
        // plus 30 seconds gives the code for the next TOTP time step.
        var now = DateTimeOffset.UtcNow;
        Assert.Equal(ZenneRelStatus.Ok, (await _auth.VerifyMfaMethod(new VerifyMfaMethodRequest
        {
            Actor = Actor(user), MethodId = enrol.MethodId, Code = TotpService.ComputeCode(secret, now),
        }, null!)).Status);

        // Once the method is verified, a password login stops at a pre-auth token and returns an
        // empty session token.
        var first = await LoginAsync(user);
        Assert.True(first.MfaRequired);
        Assert.Empty(first.SessionToken);
        var wrong = await _auth.CompleteMfa(new CompleteMfaRequest { PreAuthToken = first.PreAuthToken, MfaCode = "000000" }, null!);
        Assert.Equal(ZenneRelStatus.Unauthenticated, wrong.Status);

        // The pre-auth token was used up by the wrong code; the code already used to verify is not taken twice.
        var second = await LoginAsync(user);
        // The first pre-auth token is refused even with a valid next-step code, because the failed
        // attempt used it up.
        Assert.Equal(ZenneRelStatus.Unauthenticated, (await _auth.CompleteMfa(new CompleteMfaRequest { PreAuthToken = first.PreAuthToken, MfaCode = TotpService.ComputeCode(secret, now.AddSeconds(30)) }, null!)).Status);
        // A fresh token paired with the code already spent on verification is refused as a replay.
        Assert.Equal(ZenneRelStatus.Unauthenticated, (await _auth.CompleteMfa(new CompleteMfaRequest { PreAuthToken = second.PreAuthToken, MfaCode = TotpService.ComputeCode(secret, now) }, null!)).Status);
        var third = await LoginAsync(user);
        // A third token with the next step's code succeeds and yields a session token.
        var done = await _auth.CompleteMfa(new CompleteMfaRequest { PreAuthToken = third.PreAuthToken, MfaCode = TotpService.ComputeCode(secret, now.AddSeconds(30)) }, null!);
        Assert.Equal(ZenneRelStatus.Ok, done.Status);
        // No TenantId is set here, unlike in the portal test, and the session still validates.
        Assert.True((await _auth.ValidateSession(new ValidateSessionRequest { SessionToken = done.SessionToken }, null!)).Valid);
    }

    [Fact]
    public async Task Wrong_passwords_are_recorded_and_lock_the_account_until_an_admin_unlocks_it()
    {
        var user = await CreateUserAsync();
        // Sends exactly MaxFailedLoginAttempts wrong passwords.
        for (var i = 0; i < 3; i++)
            Assert.Equal("invalid_credentials", (await LoginAsync(user, "wrong")).ErrorDetail);
        // The fourth attempt uses the correct password and is still refused, so the lock overrides
        // a valid password.
        Assert.Equal("account_locked", (await LoginAsync(user)).ErrorDetail);

        // Reads the attempt log directly through a tenant DbContext to check that each try was
        // stored with its result.
        await using (var ctx = await _db.Tenant.CreateDbContextForTenantAsync("default"))
        {
            // Collects one result string for each stored attempt by this user.
            var results = ctx.PamLoginAttempts.Where(a => a.UserId == user.Id).Select(a => a.Result).ToList();
            Assert.Equal(3, results.Count(r => r == "FAILED_PASSWORD"));
            Assert.Contains("FAILED_LOCKOUT", results);
        }

        var other = await CreateUserAsync();
        // An actor with no roles can't unlock an account.
        Assert.Equal(ZenneRelStatus.PermissionDenied, (await _auth.UnlockAccount(new UnlockAccountRequest { Actor = Actor(other), UserId = user.Id.ToString() }, null!)).Status);
        // The same actor holding pam_admin may unlock the account, after which the correct
        // password signs in again.
        Assert.Equal(ZenneRelStatus.Ok, (await _auth.UnlockAccount(new UnlockAccountRequest { Actor = Actor(other, "pam_admin"), UserId = user.Id.ToString() }, null!)).Status);
        Assert.Equal(ZenneRelStatus.Ok, (await LoginAsync(user)).Status);
    }

    [Fact]
    public async Task A_revoked_session_no_longer_validates()
    {
        var user = await CreateUserAsync();
        var login = await LoginAsync(user);
        // The user's single login created exactly one session, so Single picks out its id.
        var sessions = await _auth.ListUserSessions(new ListUserSessionsRequest { Actor = Actor(user) }, null!);
        var sessionId = Assert.Single(sessions.Sessions).SessionId;

        Assert.Equal(ZenneRelStatus.Ok, (await _auth.RevokeSession(new RevokeSessionRequest { Actor = Actor(user), SessionId = sessionId, Reason = "logout" }, null!)).Status);

        // Validates the token from the login above, and the reason given at revoke time comes back
        // with the refusal.
        var validated = await _auth.ValidateSession(new ValidateSessionRequest { SessionToken = login.SessionToken }, null!);
        Assert.False(validated.Valid);
        Assert.Equal("logout", validated.RevokeReason);
    }
}
