/*
 * Authenticates users and manages their sessions, passwords and TOTP methods against tenant-scoped
 * repositories. Authenticate checks the password and lockout. It then either starts a session at
 * once or, when the user has a verified MFA method, issues a pre-auth token that CompleteMfa later
 * redeems for a session. StartSessionAsync is the only place that creates sessions; it stores only
 * a hash of the signed token, and ValidateSession looks a token up by that hash. TOTP secrets are
 * encrypted under the tenant's KEK when enrolled and decrypted by CheckTotpAsync for each check.
 * Every attempt is recorded, and security-relevant events go to the audit trail.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.V1;

using static Privetec.ZenneRel.Services.GrpcCallHelpers;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Authentication: password login with lockout, TOTP as the second factor (pre-auth token in
/// between), session tokens recorded by their hash, and the user's own sessions, password and MFA
/// methods. Acting on another user's account needs the pam_admin role. The REST portal calls it
/// with a null <see cref="ServerCallContext"/>.
/// </summary>
public sealed class AuthServiceImpl(
    IUserRepository users,
    IMfaRepository mfa,
    PreAuthStore preAuth,
    SessionTokenService tokens,
    IKekManager keks,
    IDistributedCacheProvider cache,
    IAuditWriter audit,
    AuthConfig config,
    ILogger<AuthServiceImpl> logger) : AuthService.AuthServiceBase
{
    /// <summary>
    /// The method type string stored with TOTP methods and compared when methods are chosen and
    /// listed.
    /// </summary>
    private const string TotpType = "TOTP";
    /// <summary>
    /// The issuer name placed in the otpauth URI shown when a method is enrolled.
    /// </summary>
    private const string TotpIssuer = "ZENNEREL";
    private const string AdminRole = "pam_admin";

    public override async Task<AuthenticateResponse> Authenticate(AuthenticateRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.TenantId);
        var user = await users.GetUserByUsernameAsync(request.Username, tenantId, ct);

        // The order of the cases matters. A disabled or locked account is refused without checking
        // the password, and an unknown user gets the same answer as a wrong password. A null
        // LockoutUntil never counts as locked.
        string? refusal = user switch
        {
            null => "FAILED_PASSWORD",
            { IsActive: false } => "FAILED_DISABLED",
            _ when user.LockoutUntil > DateTime.UtcNow => "FAILED_LOCKOUT",
            _ when user.PasswordHash is null || !PasswordHasher.VerifyPassword(request.Password, user.PasswordHash) => "FAILED_PASSWORD",
            _ => null,
        };
        if (refusal is not null)
        {
            // Only a wrong password on an existing user adds to the failure count, so attempts
            // made during a lockout do not extend it.
            if (user is not null && refusal == "FAILED_PASSWORD")
            {
                // The configured number of failures in a row locks the account for a while.
                user.FailedLoginCount++;
                // With a limit of 5, the fifth failure in a row sets the lockout and resets the
                // count to 0, so the user gets five more tries once the lockout ends.
                if (user.FailedLoginCount >= config.MaxFailedLoginAttempts)
                {
                    user.LockoutUntil = DateTime.UtcNow.AddMinutes(config.LockoutMinutes);
                    user.FailedLoginCount = 0;
                }
                await users.UpdateUserAsync(user, tenantId, ct);
            }
            // Every refusal is recorded, including attempts on unknown usernames, which are stored
            // with a null user id.
            await RecordAttemptAsync(user?.Id, request.Username, request.IpAddress, refusal, false, tenantId, ct);
            return new AuthenticateResponse
            {
                Status = ZenneRelStatus.Unauthenticated,
                ErrorDetail = refusal switch { "FAILED_DISABLED" => "account_disabled", "FAILED_LOCKOUT" => "account_locked", _ => "invalid_credentials" },
            };
        }

        // The right password clears the failure count; StartSessionAsync saves the user with it.
        user!.FailedLoginCount = 0;
        // Reaching this point means any lockout has already ended, so it is cleared as well.
        user.LockoutUntil = null;

        // A verified method means the password alone is not enough.
        if ((await mfa.GetVerifiedMfaMethodsAsync(user.Id, tenantId, ct)).Count > 0)
        {
            // No session is started on this path, so the reset counters are saved here. The login
            // attempt is recorded later, by CompleteMfa.
            await users.UpdateUserAsync(user, tenantId, ct);
            var preAuthToken = await preAuth.IssueAsync(user.Id, tenantId, request.IpAddress, ct);
            return new AuthenticateResponse { Status = ZenneRelStatus.Ok, MfaRequired = true, PreAuthToken = preAuthToken };
        }

        var sessionToken = await StartSessionAsync(user, tenantId, request.IpAddress, request.UserAgent, null, ct);
        await RecordAttemptAsync(user.Id, request.Username, request.IpAddress, "SUCCESS", false, tenantId, ct);
        return new AuthenticateResponse { Status = ZenneRelStatus.Ok, SessionToken = sessionToken };
    }

    public override async Task<CompleteMfaResponse> CompleteMfa(CompleteMfaRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        // The pre-auth token is single-use: a wrong code means logging in again.
        var entry = await preAuth.ConsumeAsync(request.PreAuthToken, ct);
        if (entry is null)
            return new CompleteMfaResponse { Status = ZenneRelStatus.Unauthenticated, ErrorDetail = "invalid_pre_auth_token" };

        // The user and tenant come from the pre-auth entry rather than the request.
        var user = await users.GetUserByIdAsync(entry.UserId, entry.TenantId, ct);
        var methods = await mfa.GetVerifiedMfaMethodsAsync(entry.UserId, entry.TenantId, ct);
        // A parseable id selects that verified method. Otherwise the first verified TOTP method is
        // used, and an id that matches no verified method causes a failure.
        var method = Guid.TryParse(request.MfaMethodId, out var methodId)
            ? methods.FirstOrDefault(m => m.Id == methodId)
            : methods.FirstOrDefault(m => m.MethodType == TotpType);
        // A missing user, a missing method and a wrong code all give the same answer.
        if (user is null || method is null || !await CheckTotpAsync(method, request.MfaCode, entry.TenantId, ct))
        {
            await RecordAttemptAsync(entry.UserId, user?.Username ?? string.Empty, entry.IpAddress, "FAILED_MFA", true, entry.TenantId, ct);
            return new CompleteMfaResponse { Status = ZenneRelStatus.Unauthenticated, ErrorDetail = "invalid_mfa_code" };
        }

        await mfa.UpdateLastUsedAsync(method.Id, entry.TenantId, ct);
        // No user agent is available on the MFA path, so the session stores none.
        var sessionToken = await StartSessionAsync(user, entry.TenantId, entry.IpAddress, null, method.Id, ct);
        await RecordAttemptAsync(user.Id, user.Username, entry.IpAddress, "SUCCESS", true, entry.TenantId, ct);
        return new CompleteMfaResponse { Status = ZenneRelStatus.Ok, SessionToken = sessionToken };
    }

    public override async Task<ValidateSessionResponse> ValidateSession(ValidateSessionRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.TenantId);
        // A failed signature check returns its own reason, and the session lookup is then skipped.
        var (ok, reason, _) = tokens.ValidateSignature(request.SessionToken);
        var session = ok ? await users.GetSessionByTokenHashAsync(SessionTokenService.HashToken(request.SessionToken), tenantId, ct) : null;
        // This chain runs only when the signature was valid. It checks in turn for an unknown
        // session, a revoked session (with its stored reason) and an expired session.
        reason ??= session is null ? "unknown_session"
            : session.RevokedAt is not null ? session.RevokedReason ?? "revoked"
            : session.ExpiresAt <= DateTime.UtcNow ? "expired" : null;
        var user = reason is null ? await users.GetUserByIdAsync(session!.UserId, tenantId, ct) : null;
        if (user is null)
            return new ValidateSessionResponse { Status = ZenneRelStatus.Unauthenticated, RevokeReason = reason ?? "user_not_found" };

        await users.UpdateSessionActivityAsync(session!.Id, tenantId, ct);
        var actor = new ActorContext { TenantId = tenantId, UserId = user.Id.ToString(), DisplayName = user.DisplayName };
        // Roles are loaded on every validation, so role changes apply to the next request.
        actor.Roles.AddRange(await users.GetUserRoleCodesAsync(user.Id, tenantId, ct));
        return new ValidateSessionResponse { Status = ZenneRelStatus.Ok, Valid = true, Actor = actor };
    }

    public override async Task<RevokeSessionResponse> RevokeSession(RevokeSessionRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        if (!Guid.TryParse(request.SessionId, out var sessionId))
            return new RevokeSessionResponse { Status = ZenneRelStatus.InvalidRequest };
        var session = await users.GetSessionByIdAsync(sessionId, tenantId, ct);
        if (session is null)
            return new RevokeSessionResponse { Status = ZenneRelStatus.NotFound };
        // The session is looked up before permission is checked, so an id that is not stored gives
        // NotFound even to callers without access.
        if (!MayActOn(request.Actor, session.UserId))
            return new RevokeSessionResponse { Status = ZenneRelStatus.PermissionDenied };

        // A blank reason is stored as "revoked", while the audit records the reason exactly as
        // sent.
        await users.RevokeSessionAsync(sessionId, Reason(request.Reason), tenantId, ct);
        await audit.WriteAuthAsync(tenantId, "session_revoked", session.UserId, sessionId: sessionId, detail: request.Reason, ct: ct);
        return new RevokeSessionResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<RevokeAllUserSessionsResponse> RevokeAllUserSessions(RevokeAllUserSessionsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        if (!Guid.TryParse(request.UserId, out var userId))
            return new RevokeAllUserSessionsResponse { Status = ZenneRelStatus.InvalidRequest };
        if (!MayActOn(request.Actor, userId))
            return new RevokeAllUserSessionsResponse { Status = ZenneRelStatus.PermissionDenied };

        var count = await users.RevokeAllUserSessionsAsync(userId, Reason(request.Reason), tenantId, ct);
        await audit.WriteAuthAsync(tenantId, "sessions_revoked", userId, detail: $"count={count} reason={request.Reason}", ct: ct);
        return new RevokeAllUserSessionsResponse { Status = ZenneRelStatus.Ok, SessionsRevoked = count };
    }

    public override async Task<ListUserSessionsResponse> ListUserSessions(ListUserSessionsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        // An empty UserId means the caller's own sessions.
        if (!Guid.TryParse(string.IsNullOrEmpty(request.UserId) ? request.Actor?.UserId : request.UserId, out var userId))
            return new ListUserSessionsResponse { Status = ZenneRelStatus.InvalidRequest };
        if (!MayActOn(request.Actor, userId))
            return new ListUserSessionsResponse { Status = ZenneRelStatus.PermissionDenied };

        // The page size defaults to 50 when the page is missing or its size is zero or less. A
        // token that does not parse gives offset 0.
        var pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 50;
        int.TryParse(request.Page?.PageToken, out var offset);
        var sessions = await users.GetSessionsByUserIdAsync(userId, tenantId, pageSize, offset, ct);
        var response = new ListUserSessionsResponse
        {
            Status = ZenneRelStatus.Ok,
            Page = new PageResponse { NextPageToken = sessions.Count == pageSize ? (offset + pageSize).ToString() : string.Empty },
        };
        response.Sessions.AddRange(sessions.Select(s => new SessionSummary
        {
            SessionId = s.Id.ToString(),
            IpAddress = s.IpAddress,
            UserAgent = s.UserAgent ?? string.Empty,
            MfaSatisfied = s.MfaSatisfied,
            IssuedAt = Timestamp.FromDateTime(s.IssuedAt.ToUniversalTime()),
            ExpiresAt = Timestamp.FromDateTime(s.ExpiresAt.ToUniversalTime()),
            LastActivityAt = Timestamp.FromDateTime(s.LastActivityAt.ToUniversalTime()),
            RevokedReason = s.RevokedReason ?? string.Empty,
        }));
        return response;
    }

    public override async Task<ChangePasswordResponse> ChangePassword(ChangePasswordRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var user = Guid.TryParse(request.Actor?.UserId, out var userId) ? await users.GetUserByIdAsync(userId, tenantId, ct) : null;
        if (user is null)
            return new ChangePasswordResponse { Status = ZenneRelStatus.NotFound };
        if (string.IsNullOrEmpty(request.NewPassword))
            return new ChangePasswordResponse { Status = ZenneRelStatus.InvalidRequest };
        // The current password must verify before a new one is accepted. An account with no
        // password hash can never change it here.
        if (user.PasswordHash is null || !PasswordHasher.VerifyPassword(request.CurrentPassword, user.PasswordHash))
            return new ChangePasswordResponse { Status = ZenneRelStatus.Unauthenticated };

        // Changing the password also clears any forced password change.
        user.PasswordHash = PasswordHasher.HashPassword(request.NewPassword);
        user.PasswordChangedAt = DateTime.UtcNow;
        user.ForcePasswordChange = false;
        await users.UpdateUserAsync(user, tenantId, ct);
        await audit.WriteAuthAsync(tenantId, "password_changed", user.Id, user.Username, ct: ct);
        return new ChangePasswordResponse { Status = ZenneRelStatus.Ok };
    }

    /// <summary>The user must choose a new password; their sessions end.</summary>
    public override async Task<ForcePasswordResetResponse> ForcePasswordReset(ForcePasswordResetRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var status = await UpdateOtherUserAsync(request.Actor, request.UserId, "password_reset_forced", u => u.ForcePasswordChange = true, ct);
        // Guid.Parse cannot fail here, because an Ok status means UpdateOtherUserAsync has already
        // parsed this id.
        if (status == ZenneRelStatus.Ok)
            await users.RevokeAllUserSessionsAsync(Guid.Parse(request.UserId), "password_reset_forced", TenantOf(request.Actor?.TenantId), ct);
        return new ForcePasswordResetResponse { Status = status };
    }

    public override async Task<UnlockAccountResponse> UnlockAccount(UnlockAccountRequest request, ServerCallContext context) =>
        new()
        {
            Status = await UpdateOtherUserAsync(request.Actor, request.UserId, "account_unlocked", u =>
            {
                u.LockoutUntil = null;
                u.FailedLoginCount = 0;
            }, context?.CancellationToken ?? default),
        };

    /// <summary>Only TOTP can be enrolled; the method counts once a code has verified it.</summary>
    public override async Task<EnrolMfaMethodResponse> EnrolMfaMethod(EnrolMfaMethodRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        var user = Guid.TryParse(request.Actor?.UserId, out var userId) ? await users.GetUserByIdAsync(userId, tenantId, ct) : null;
        if (user is null)
            return new EnrolMfaMethodResponse { Status = ZenneRelStatus.NotFound };
        // Any method type other than TOTP is refused before a secret is generated.
        if (request.MethodType != MfaMethodType.MfaMethodTotp)
            return new EnrolMfaMethodResponse { Status = ZenneRelStatus.InvalidRequest, ErrorDetail = "only TOTP methods can be enrolled" };

        var secret = TotpService.GenerateSecret();
        var method = new PamMfaMethod
        {
            Id = Guid.NewGuid(),
            UserId = user.Id,
            MethodType = TotpType,
            DisplayName = string.IsNullOrWhiteSpace(request.DisplayName) ? "Authenticator app" : request.DisplayName,
        };
        // The secret is stored AES-256-GCM encrypted under the tenant's KEK, bound to the method and user.
        var kek = await keks.GetOrCreateKekAsync(tenantId, ct);
        method.SecretEnc = VaultCrypto.EncryptCredential(Convert.ToBase64String(secret), kek, method.Id.ToString(), user.Id.ToString());
        // The new method is stored unverified. It does not count for login until VerifyMfaMethod
        // accepts a code for it.
        await mfa.CreateMfaMethodAsync(method, tenantId, ct);

        return new EnrolMfaMethodResponse
        {
            Status = ZenneRelStatus.Ok,
            MethodId = method.Id.ToString(),
            TotpSecretB32 = TotpService.ToBase32(secret),
            TotpUri = TotpService.BuildOtpAuthUri(secret, user.Username, TotpIssuer),
        };
    }

    public override async Task<VerifyMfaMethodResponse> VerifyMfaMethod(VerifyMfaMethodRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        if (!Guid.TryParse(request.Actor?.UserId, out var userId) || !Guid.TryParse(request.MethodId, out var methodId))
            return new VerifyMfaMethodResponse { Status = ZenneRelStatus.InvalidRequest };
        // The lookup takes the caller's own user id, so a caller can verify only their own
        // methods.
        var method = await mfa.GetMfaMethodAsync(methodId, userId, tenantId, ct);
        if (method is null)
            return new VerifyMfaMethodResponse { Status = ZenneRelStatus.NotFound };
        if (!await CheckTotpAsync(method, request.Code, tenantId, ct))
            return new VerifyMfaMethodResponse { Status = ZenneRelStatus.Unauthenticated };

        await mfa.MarkVerifiedAsync(methodId, tenantId, ct);
        var user = await users.GetUserByIdAsync(userId, tenantId, ct);
        // The first verified method turns MfaEnabled on. Later verifications leave the user
        // unchanged.
        if (user is not null && !user.MfaEnabled)
        {
            user.MfaEnabled = true;
            await users.UpdateUserAsync(user, tenantId, ct);
        }
        await audit.WriteAuthAsync(tenantId, "mfa_enrolled", userId, mfaMethodType: method.MethodType, ct: ct);
        return new VerifyMfaMethodResponse { Status = ZenneRelStatus.Ok };
    }

    public override async Task<RemoveMfaMethodResponse> RemoveMfaMethod(RemoveMfaMethodRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        if (!Guid.TryParse(request.Actor?.UserId, out var userId) || !Guid.TryParse(request.MethodId, out var methodId))
            return new RemoveMfaMethodResponse { Status = ZenneRelStatus.InvalidRequest };
        return new RemoveMfaMethodResponse
        {
            Status = await mfa.SoftDeleteAsync(methodId, userId, tenantId, ct) ? ZenneRelStatus.Ok : ZenneRelStatus.NotFound,
        };
    }

    public override async Task<ListMfaMethodsResponse> ListMfaMethods(ListMfaMethodsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? default;
        var tenantId = TenantOf(request.Actor?.TenantId);
        if (!Guid.TryParse(string.IsNullOrEmpty(request.UserId) ? request.Actor?.UserId : request.UserId, out var userId))
            return new ListMfaMethodsResponse { Status = ZenneRelStatus.InvalidRequest };
        if (!MayActOn(request.Actor, userId))
            return new ListMfaMethodsResponse { Status = ZenneRelStatus.PermissionDenied };

        var response = new ListMfaMethodsResponse { Status = ZenneRelStatus.Ok };
        // Active methods are listed whether verified or not, so VerifiedAt is empty for methods
        // still awaiting verification.
        response.Methods.AddRange((await mfa.GetActiveMfaMethodsAsync(userId, tenantId, ct)).Select(m => new MfaMethodSummary
        {
            MethodId = m.Id.ToString(),
            MethodType = m.MethodType == TotpType ? MfaMethodType.MfaMethodTotp : MfaMethodType.Unspecified,
            DisplayName = m.DisplayName,
            IsPrimary = m.IsPrimary,
            LastUsedAt = m.LastUsedAt is { } used ? Timestamp.FromDateTime(used.ToUniversalTime()) : null,
            VerifiedAt = m.VerifiedAt is { } verified ? Timestamp.FromDateTime(verified.ToUniversalTime()) : null,
        }));
        return response;
    }

    // ── Helpers ─────────────────────────────────────────────────────────────

    private static string Reason(string reason) => string.IsNullOrWhiteSpace(reason) ? "revoked" : reason;

    /// <summary>Users act on themselves; acting on another user needs pam_admin.</summary>
    private static bool MayActOn(ActorContext? actor, Guid userId) =>
        actor is not null && (actor.UserId == userId.ToString() || actor.Roles.Contains(AdminRole));

    private async Task<ZenneRelStatus> UpdateOtherUserAsync(
        ActorContext? actor, string userIdText, string eventType, Action<PamUser> change, CancellationToken ct)
    {
        var tenantId = TenantOf(actor?.TenantId);
        if (!Guid.TryParse(userIdText, out var userId)) return ZenneRelStatus.InvalidRequest;
        // The pam_admin role is required even when the target is the caller's own account.
        if (actor is null || !actor.Roles.Contains(AdminRole)) return ZenneRelStatus.PermissionDenied;
        var user = await users.GetUserByIdAsync(userId, tenantId, ct);
        if (user is null) return ZenneRelStatus.NotFound;

        change(user);
        await users.UpdateUserAsync(user, tenantId, ct);
        // The audit detail names the admin who made the change.
        await audit.WriteAuthAsync(tenantId, eventType, user.Id, user.Username, detail: $"by={actor.UserId}", ct: ct);
        return ZenneRelStatus.Ok;
    }

    /// <summary>Checks a TOTP code; each code counts once per user (replay store in the cache).</summary>
    private async Task<bool> CheckTotpAsync(PamMfaMethod method, string code, string tenantId, CancellationToken ct)
    {
        // A non-TOTP method or an empty code is refused before any decryption.
        if (method.MethodType != TotpType || string.IsNullOrEmpty(code)) return false;
        // DecryptCredential wipes the key it is given, so it gets a copy of the cached KEK.
        var kek = (await keks.GetOrCreateKekAsync(tenantId, ct)).ToArray();
        // The method id and user id given here must match the ones used at encryption in
        // EnrolMfaMethod.
        var secret = Convert.FromBase64String(VaultCrypto.DecryptCredential(method.SecretEnc, kek, method.Id.ToString(), method.UserId.ToString()));
        return await TotpService.ValidateCodeAsync(secret, code, DateTimeOffset.UtcNow, method.UserId.ToString(),
            key => cache.SetIfNotExistsAsync($"totp-used:{tenantId}:{key}", "1", TimeSpan.FromMinutes(3), ct));
    }

    /// <summary>Issues the session token and records the session by the token's hash.</summary>
    private async Task<string> StartSessionAsync(
        PamUser user, string tenantId, string ipAddress, string? userAgent, Guid? mfaMethodId, CancellationToken ct)
    {
        // IssuedAt, ExpiresAt, LastActivityAt and LastLoginAt all share this single timestamp.
        var now = DateTime.UtcNow;
        var sessionId = Guid.NewGuid();
        // The token records whether MFA was satisfied, which is the same condition stored as
        // MfaSatisfied below.
        var token = tokens.IssueToken(user.Id, sessionId, tenantId, mfaMethodId is not null);
        await users.CreateSessionAsync(new PamSession
        {
            Id = sessionId,
            UserId = user.Id,
            SessionTokenHash = SessionTokenService.HashToken(token),
            IpAddress = ipAddress,
            UserAgent = string.IsNullOrEmpty(userAgent) ? null : userAgent,
            MfaSatisfied = mfaMethodId is not null,
            MfaMethodId = mfaMethodId,
            IssuedAt = now,
            ExpiresAt = now.AddMinutes(config.SessionTokenExpiryMinutes),
            LastActivityAt = now,
        }, tenantId, ct);

        user.LastLoginAt = now;
        user.LastLoginIp = ipAddress;
        // This save also stores the failure count and lockout that Authenticate cleared.
        await users.UpdateUserAsync(user, tenantId, ct);
        await audit.WriteAuthAsync(tenantId, "login", user.Id, user.Username, ipAddress,
            mfaMethodId is not null ? TotpType : null, sessionId, ct: ct);
        logger.LogInformation("User {Username} signed in (session {SessionId}).", user.Username, sessionId);
        return token;
    }

    private async Task RecordAttemptAsync(
        Guid? userId, string username, string ipAddress, string result, bool mfaAttempted, string tenantId, CancellationToken ct)
    {
        await users.WriteLoginAttemptAsync(new PamLoginAttempt
        {
            Id = Guid.NewGuid(),
            UserId = userId,
            UsernameAttempted = username,
            IpAddress = ipAddress,
            Result = result,
            MfaAttempted = mfaAttempted,
            AttemptedAt = DateTime.UtcNow,
        }, tenantId, ct);
        // Only failures are audited as failed_login here. Successful logins are audited by
        // StartSessionAsync's login event.
        if (result != "SUCCESS")
            await audit.WriteAuthAsync(tenantId, "failed_login", userId, username, ipAddress, detail: result, ct: ct);
    }
}
