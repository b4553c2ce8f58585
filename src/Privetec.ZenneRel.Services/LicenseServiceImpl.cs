/*
 * Serves the licence gRPC calls: importing a signed licence token, reporting its state, checking
 * feature tier and capacity entitlement, running and listing check-ins with the licence
 * verification server, and returning validated time. GetLicenseState and CheckFeaturePermitted
 * re-parse the stored token with the injected RSA public key on every call. CheckCapacityLimits
 * instead reads the limits from the stored columns. Feature checks combine token expiry with the
 * check-in state that PerformScheduledCheckin records through LvsStateMachine, while
 * GetLicenseState looks at expiry alone. Each handler turns input problems into status codes and
 * catches any other exception as InternalError.
 */
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Global;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.V1;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using System.Text.Json;
using LicenseClaims = Privetec.ZenneRel.Infrastructure.Security.LicenseClaims;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// §5.2 — LicenseService gRPC implementation.
/// Handles license token validation, expiry, and seat entitlement checks.
/// §3.14 — License checking is not LvsHostMode-gated. It runs in all modes.
/// </summary>
public sealed class LicenseServiceImpl : LicenseService.LicenseServiceBase
{
    /// <summary>
    /// Token store, queried by tenant id string or by fingerprint; it also supplies current
    /// resource counts for the capacity check.
    /// </summary>
    private readonly ILicenseRepository _repo;
    /// <summary>
    /// Key handed to LicenseTokenParser on import and on every later re-parse of a stored token.
    /// </summary>
    private readonly RsaSecurityKey _publicKey;
    /// <summary>
    /// Source of the last successful check-in time, which drives the LvsStateMachine state in the
    /// feature check and after each check-in.
    /// </summary>
    private readonly ILvsCheckinRepository _checkinRepo;
    /// <summary>
    /// Provides the validated time whose SourcesUsed list decides whether a check-in counts as
    /// successful.
    /// </summary>
    private readonly ITimeValidationService _timeService;
    private readonly IAuditWriter _auditWriter;
    /// <summary>
    /// Only HostedEndpoint is read, to label stored check-in rows.
    /// </summary>
    private readonly LvsConfig _lvsConfig;
    private readonly ILogger<LicenseServiceImpl> _logger;

    // §14 soft-limit threshold: 80% of max count triggers warning.
    private const double SoftLimitFraction = 0.80;

    public LicenseServiceImpl(
        ILicenseRepository repo,
        RsaSecurityKey publicKey,
        ILvsCheckinRepository checkinRepo,
        ITimeValidationService timeService,
        IAuditWriter auditWriter,
        LvsConfig lvsConfig,
        ILogger<LicenseServiceImpl> logger)
    {
        _repo = repo;
        _publicKey = publicKey;
        _checkinRepo = checkinRepo;
        _timeService = timeService;
        _auditWriter = auditWriter;
        _lvsConfig = lvsConfig;
        _logger = logger;
    }

    // -------------------------------------------------------------------------
    // License token import
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<ImportLicenseResponse> ImportLicense(
        ImportLicenseRequest request, ServerCallContext context)
    {
        // A null context, possible when the method is called directly, falls back to a token that
        // never cancels.
        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (string.IsNullOrEmpty(request.TokenRaw))
        {
            return new ImportLicenseResponse
            {
                Status = ZenneRelStatus.InvalidRequest,
                ErrorDetail = "token_raw is required",
            };
        }

        try
        {
            LicenseClaims claims;
            // This inner try separates a rejected token, reported as invalid_token, from other
            // failures, which the outer catch reports as InternalError.
            try
            {
                claims = LicenseTokenParser.Parse(request.TokenRaw, _publicKey);
            }
            catch (LicenseTokenException ex)
            {
                _logger.LogWarning("ImportLicense: invalid token -- {Message}", ex.Message);
                return new ImportLicenseResponse
                {
                    Status = ZenneRelStatus.InvalidRequest,
                    ErrorDetail = "invalid_token",
                };
            }

            // Check for duplicate fingerprint.
            var existing = await _repo.GetByFingerprintAsync(claims.TokenFingerprint, ct);
            // A token whose fingerprint is already stored is refused before any row is written.
            if (existing is not null)
            {
                return new ImportLicenseResponse
                {
                    Status = ZenneRelStatus.AlreadyExists,
                    ErrorDetail = "token_already_imported",
                };
            }

            // Limits are copied from the parsed claims, with modules and node fingerprints stored
            // as JSON text. SignatureValid is set true because this point is reached only after
            // Parse returned without throwing. A missing or non-GUID actor id is stored as
            // Guid.Empty, and a missing or non-GUID tenant id leaves the token unassigned (null).
            // An expired token is still stored; its expiry is only logged.
            var entity = new SysLicenseToken
            {
                Id = Guid.NewGuid(),
                TokenRaw = request.TokenRaw,
                TokenFingerprint = claims.TokenFingerprint,
                Tier = claims.Tier,
                OrgName = claims.OrgName,
                MaxUsers = claims.MaxUsers,
                MaxResources = claims.MaxResources,
                MaxNodes = claims.MaxNodes,
                MaxTenants = claims.MaxTenants,
                ValidFrom = claims.ValidFrom.UtcDateTime,
                ExpiresAt = claims.ExpiresAt.UtcDateTime,
                ModulesJson = JsonSerializer.Serialize(claims.Modules),
                NodeFingerprintsJson = JsonSerializer.Serialize(claims.NodeFingerprints),
                SignatureValid = true,
                ImportedBy = Guid.TryParse(request.Actor?.UserId, out var importUserId)
                        ? importUserId
                        : Guid.Empty,
                AssignedToTenantId = !string.IsNullOrEmpty(request.TenantId) && Guid.TryParse(request.TenantId, out var tid)
                        ? tid
                        : null,
                ImportedAt = DateTime.UtcNow,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow,
            };

            // The id returned by the repository, not entity.Id, is what the response reports.
            var tokenId = await _repo.CreateLicenseTokenAsync(entity, ct);

            _logger.LogInformation(
                "License imported: org={OrgName} tier={Tier} id={Id} expired={Expired}.",
                claims.OrgName, claims.Tier, tokenId, claims.IsExpired);

            return new ImportLicenseResponse
            {
                Status = ZenneRelStatus.Ok,
                LicenseTokenId = tokenId.ToString(),
                Claims = ToProtoClaims(claims),
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ImportLicense failed.");
            return new ImportLicenseResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // License state
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<GetLicenseStateResponse> GetLicenseState(
        GetLicenseStateRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (string.IsNullOrEmpty(request.TenantId))
            return new GetLicenseStateResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // The repository receives the tenant id as the raw string; it is not parsed as a GUID
            // here.
            var entity = await _repo.GetActiveLicenseAsync(request.TenantId, ct);
            if (entity is null)
            {
                return new GetLicenseStateResponse
                {
                    Status = ZenneRelStatus.NotFound,
                };
            }

            LicenseClaims claims;
            // The stored token is re-parsed rather than read from its columns. A stored token that
            // no longer parses is reported as NotFound, the same as having no licence.
            try
            {
                claims = LicenseTokenParser.Parse(entity.TokenRaw, _publicKey);
            }
            catch (LicenseTokenException)
            {
                return new GetLicenseStateResponse { Status = ZenneRelStatus.NotFound };
            }

            // State here depends on expiry alone; unlike CheckFeaturePermitted, the check-in
            // history is not consulted.
            var licenseState = DetermineState(claims);

            // The int cast truncates toward zero, so 3.9 days left gives 3. Every state other than
            // Valid reports 0.
            var detail = new LicenseStateDetail
            {
                LicenseTokenId = entity.Id.ToString(),
                Claims = ToProtoClaims(claims),
                State = licenseState,
                // Convert TotalDays (double) to int to avoid narrowing warnings
                // under warnings-as-errors. The result is always non-negative here
                // because the branch only executes when claims.IsExpired is false.
                DaysUntilOnHold = licenseState == LicenseState.Valid
                    ? (int)(claims.ExpiresAt - DateTimeOffset.UtcNow).TotalDays
                    : 0,
            };

            return new GetLicenseStateResponse { Status = ZenneRelStatus.Ok, Detail = detail };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetLicenseState failed for tenant {TenantId}.", request.TenantId);
            return new GetLicenseStateResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // Feature entitlement check
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<CheckFeaturePermittedResponse> CheckFeaturePermitted(
        CheckFeaturePermittedRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (string.IsNullOrEmpty(request.TenantId) || string.IsNullOrEmpty(request.FeatureCode))
            return new CheckFeaturePermittedResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // With no active licence, the feature is refused with LicenseInsufficient rather than
            // NotFound.
            var entity = await _repo.GetActiveLicenseAsync(request.TenantId, ct);
            if (entity is null)
            {
                return new CheckFeaturePermittedResponse
                {
                    Status = ZenneRelStatus.LicenseInsufficient,
                    Permitted = false,
                    ErrorDetail = "no_active_license",
                };
            }

            LicenseClaims claims;
            try
            {
                claims = LicenseTokenParser.Parse(entity.TokenRaw, _publicKey);
            }
            catch (LicenseTokenException)
            {
                return new CheckFeaturePermittedResponse { Status = ZenneRelStatus.LicenseInsufficient, Permitted = false };
            }

            // §3.8 — on_hold blocks all operational features.
            var tenantGuid = Guid.TryParse(request.TenantId, out var _tid) ? _tid : Guid.Empty;
            // An unparseable tenant id is looked up as Guid.Empty. If no successful check-in is
            // found, ComputeState receives null and returns OnHold, which blocks.
            var lastSuccess = await _checkinRepo.GetLastSuccessfulCheckinAsync(tenantGuid, ct);
            // Expiry takes precedence over check-in age. Otherwise the state comes from the days
            // since the last successful check-in: for example, 16 days gives WarningW2.
            var licenseState = claims.IsExpired ? LicenseState.Expired : LvsStateMachine.ComputeState(lastSuccess, DateTime.UtcNow);
            // Only OnHold is blocking, so the warning states fall through to the tier comparison.
            if (LvsStateMachine.IsBlocking(licenseState))
            {
                return new CheckFeaturePermittedResponse
                {
                    Status = ZenneRelStatus.LicenseOnHold,
                    Permitted = false,
                    ErrorDetail = "license_on_hold",
                };
            }

            // An unrecognised tier string becomes Unspecified before it is compared with the
            // feature's required tier. The required tier is returned even when Permitted is false.
            var tier = StringToTier(claims.Tier);
            var requiredTier = LicenseFeatureMap.RequiredTierFor(request.FeatureCode);
            var permitted = LicenseFeatureMap.IsTierSufficient(tier, requiredTier);

            return new CheckFeaturePermittedResponse
            {
                Status = ZenneRelStatus.Ok,
                Permitted = permitted,
                RequiredTier = requiredTier,
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CheckFeaturePermitted failed.");
            return new CheckFeaturePermittedResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // Capacity check
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<CheckCapacityLimitsResponse> CheckCapacityLimits(
        CheckCapacityLimitsRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (string.IsNullOrEmpty(request.TenantId))
            return new CheckCapacityLimitsResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // No active licence is reported as LicenseInsufficient, with WithinLimit left at its
            // default of false.
            var entity = await _repo.GetActiveLicenseAsync(request.TenantId, ct);
            if (entity is null)
                return new CheckCapacityLimitsResponse { Status = ZenneRelStatus.LicenseInsufficient };

            // ResourceType is matched case-insensitively. A null MaxTenants and any unknown
            // resource type are both treated as effectively unlimited through int.MaxValue.
            var maxCount = request.ResourceType.ToLowerInvariant() switch
            {
                "users" => entity.MaxUsers,
                "resources" => entity.MaxResources,
                "nodes" => entity.MaxNodes,
                "tenants" => entity.MaxTenants ?? int.MaxValue,
                _ => int.MaxValue,
            };

            var currentCount = await _repo.GetCurrentCountAsync(
                request.TenantId, request.ResourceType, ct);

            // The limit is checked against the count after the requested addition, so a request
            // that exactly fills the limit passes (projected equals max).
            var projectedCount = currentCount + request.AddingCount;
            var withinLimit = projectedCount <= maxCount;
            // Worked case: max 100 gives softLimit (int)80.0 = 80. Current 79 adding 2 projects
            // 81, so WithinLimit and AtSoftLimit are both true. Adding 1 projects 80, which is not
            // above 80, so AtSoftLimit stays false. Any projection over the hard limit also counts
            // as at the soft limit.
            var softLimit = (int)(maxCount * SoftLimitFraction);
            var atSoftLimit = !withinLimit || projectedCount > softLimit;

            return new CheckCapacityLimitsResponse
            {
                Status = ZenneRelStatus.Ok,
                WithinLimit = withinLimit,
                AtSoftLimit = atSoftLimit,
                CurrentCount = currentCount,
                MaxCount = maxCount,
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CheckCapacityLimits failed.");
            return new CheckCapacityLimitsResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // LVS check-in
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<PerformScheduledCheckinResponse> PerformScheduledCheckin(
        PerformScheduledCheckinRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        // The tenant id must be a GUID here, unlike the string-keyed licence lookups.
        if (!Guid.TryParse(request.TenantId, out var tenantId))
            return new PerformScheduledCheckinResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            var now = DateTime.UtcNow;
            // A missing hosted endpoint is stored as an empty string.
            var endpoint = _lvsConfig.HostedEndpoint ?? string.Empty;

            // Get time anchor for sign-off.
            var timeResult = await _timeService.GetValidatedTimeAsync(ct);

            // Record the attempt; it succeeds when the licence server answered the time query.
            var success = timeResult.SourcesUsed.Split(',').Contains("lvs");

            // Get last successful check-in to determine state AFTER this attempt.
            var lastSuccess = await _checkinRepo.GetLastSuccessfulCheckinAsync(tenantId, ct);
            // Success requires an exact "lvs" entry in the comma-separated SourcesUsed: "ntp,lvs"
            // succeeds, while " lvs" with a space or "LVS" does not. On success the stored
            // last-success time is replaced by now, because this attempt is only saved afterwards;
            // the state then computes to Valid.
            if (success)
                lastSuccess = now; // Will be saved.

            // The state is computed before the row is written and stored with it through
            // StateToString. GetCheckinHistory later maps that string back.
            var stateAfter = LvsStateMachine.ComputeState(lastSuccess, now);

            // The signed timestamp is kept only for successful attempts, while drift is recorded
            // either way. LvsMode is always "hosted".
            var entity = new SysLvsCheckin
            {
                Id = Guid.NewGuid(),
                TenantId = tenantId,
                LvsEndpoint = endpoint,
                LvsMode = "hosted",
                AttemptedAt = now,
                Result = success ? "success" : "failure",
                SignedTimestampUtc = success ? timeResult.ValidatedUtc : null,
                LocalClockUtc = now,
                ClockDriftSeconds = timeResult.NtpDriftSeconds,
                LicenseStateAfter = LvsStateMachine.StateToString(stateAfter),
                CreatedAt = now,
                UpdatedAt = now,
            };

            await _checkinRepo.CreateCheckinAsync(entity, ct);

            // §6.2 — audit failed check-in with resulting state.
            if (stateAfter == LicenseState.WarningW2 || stateAfter == LicenseState.OnHold)
            {
                // A success always yields Valid, so this audit runs only after failures, and only
                // from WarningW2 on. WarningW1 is recorded in the check-in row but not audited.
                // OnHold is written as critical with alertRequired true; WarningW2 is written as
                // warning without an alert.
                await _auditWriter.WriteSecurityAsync(
                    request.TenantId,
                    "LVS_CHECKIN_FAILURE",
                    stateAfter == LicenseState.OnHold ? "critical" : "warning",
                    $"LVS unreachable. State={LvsStateMachine.StateToString(stateAfter)}",
                    alertRequired: stateAfter == LicenseState.OnHold,
                    ct: ct);
            }

            // Status is Ok even when the attempt failed; the outcome shows only through
            // StateAfter.
            return new PerformScheduledCheckinResponse
            {
                Status = ZenneRelStatus.Ok,
                StateAfter = stateAfter,
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "PerformScheduledCheckin failed for tenant {TenantId}.", request.TenantId);
            return new PerformScheduledCheckinResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // Manual check-in trigger (delegates to PerformScheduledCheckin)
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<TriggerCheckinResponse> TriggerCheckin(
        TriggerCheckinRequest request, ServerCallContext context)
    {
        // Reuses the scheduled path, so a manual trigger writes the same check-in row and the same
        // audit entries.
        var result = await PerformScheduledCheckin(
            new PerformScheduledCheckinRequest { TenantId = request.TenantId }, context);

        // Result is derived from the returned status alone, so it reads "failure" only for
        // InvalidRequest or InternalError. StateAfter shows the state the attempt left the tenant
        // in.
        return new TriggerCheckinResponse
        {
            Status = result.Status,
            Result = result.Status == ZenneRelStatus.Ok ? "success" : "failure",
            StateAfter = result.StateAfter,
        };
    }

    // -------------------------------------------------------------------------
    // Check-in history
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<GetCheckinHistoryResponse> GetCheckinHistory(
        GetCheckinHistoryRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        if (!Guid.TryParse(request.TenantId, out var tenantId))
            return new GetCheckinHistoryResponse { Status = ZenneRelStatus.InvalidRequest };

        try
        {
            // Page size defaults to 20 when no page is given or its size is zero or negative. The
            // repository then clamps it to 1–100, so a request for 500 returns at most 100 rows,
            // newest first.
            var pageSize = request.Page?.PageSize > 0 ? request.Page.PageSize : 20;
            var checkins = await _checkinRepo.GetRecentCheckinsAsync(tenantId, pageSize, ct);

            var response = new GetCheckinHistoryResponse { Status = ZenneRelStatus.Ok };
            // Timestamp.FromDateTime accepts only UTC-kind values, hence the ToUniversalTime call.
            // A null drift becomes 0, and an unknown stored state string becomes Unspecified.
            response.Entries.AddRange(checkins.Select(c => new CheckinHistoryEntry
            {
                AttemptedAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(
                    c.AttemptedAt.ToUniversalTime()),
                Result = c.Result,
                LvsEndpoint = c.LvsEndpoint,
                ClockDriftSeconds = c.ClockDriftSeconds ?? 0,
                StateAfter = LvsStateMachine.StringToState(c.LicenseStateAfter),
            }));

            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetCheckinHistory failed.");
            return new GetCheckinHistoryResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // Validated time
    // -------------------------------------------------------------------------

    /// <inheritdoc />
    public override async Task<GetValidatedTimeResponse> GetValidatedTime(
        GetValidatedTimeRequest request, ServerCallContext context)
    {
        var ct = context?.CancellationToken ?? CancellationToken.None;

        try
        {
            // Passes on the same time result used for check-ins, including the SourcesUsed list
            // that decides check-in success.
            var result = await _timeService.GetValidatedTimeAsync(ct);

            return new GetValidatedTimeResponse
            {
                Status = ZenneRelStatus.Ok,
                ValidatedUtc = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(
                    result.ValidatedUtc.ToUniversalTime()),
                NtpDriftSeconds = result.NtpDriftSeconds,
                LvsDriftSeconds = result.LvsDriftSeconds,
                TimeMismatchAlert = result.TimeMismatchAlert,
                SourcesUsed = result.SourcesUsed,
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetValidatedTime failed.");
            return new GetValidatedTimeResponse { Status = ZenneRelStatus.InternalError };
        }
    }

    // -------------------------------------------------------------------------
    // Helpers
    // -------------------------------------------------------------------------

    private static LicenseState DetermineState(LicenseClaims claims)
    {
        // Only expiry is considered here; ValidFrom is not checked.
        if (claims.IsExpired) return LicenseState.Expired;

        // For the state query: if token hasn't expired, assume valid.
        return LicenseState.Valid;
    }

    /// <summary>
    /// Matching is case-insensitive, and any unlisted string maps to Unspecified.
    /// </summary>
    private static LicenseTier StringToTier(string tier) => tier.ToLowerInvariant() switch
    {
        "standard" => LicenseTier.Standard,
        "enterprise" => LicenseTier.Enterprise,
        "msp" => LicenseTier.Msp,
        _ => LicenseTier.Unspecified,
    };

    /// <summary>
    /// The proto field cannot hold null, so an absent tenant limit is sent as 0. The repeated
    /// fields are filled with AddRange after construction.
    /// </summary>
    private static V1.LicenseClaims ToProtoClaims(Infrastructure.Security.LicenseClaims c)
    {
        var proto = new V1.LicenseClaims
        {
            TokenFingerprint = c.TokenFingerprint,
            OrgName = c.OrgName,
            Tier = StringToTier(c.Tier),
            MaxUsers = c.MaxUsers,
            MaxResources = c.MaxResources,
            MaxNodes = c.MaxNodes,
            MaxTenants = c.MaxTenants ?? 0,
            ValidFrom = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(c.ValidFrom),
            ExpiresAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(c.ExpiresAt),
        };
        proto.Modules.AddRange(c.Modules);
        proto.NodeFingerprints.AddRange(c.NodeFingerprints);
        return proto;
    }
}
