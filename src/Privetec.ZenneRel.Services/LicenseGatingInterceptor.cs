/*
 * Applies the same license check to every kind of gRPC call before its handler runs. Feature
 * requirements come from RequiresFeatureAttribute on service classes or methods. A one-time
 * reflection scan gathers them into a static map keyed by the "/service/method" path that
 * ServerCallContext.Method carries. For each call, EnforceAsync looks up that path, reads the
 * tenant header, loads and parses the tenant's license token, checks the check-in state and
 * compares tiers. A refusal is thrown as an RpcException, so the continuation never runs, while
 * any other failure during the check is logged and the call goes ahead.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.V1;
using LicenseClaims = Privetec.ZenneRel.Infrastructure.Security.LicenseClaims;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// gRPC interceptor that enforces license-tier restrictions on RPC methods.
///
/// Usage:
///   Decorate any gRPC service implementation (or a specific method) with
///   <see cref="RequiresFeatureAttribute"/> to declare which license feature
///   is required. Missing the attribute = no license restriction for that method.
///
/// Enforcement logic (per call):
///   1. Exempt infrastructure paths (health checks) are always allowed.
///   2. If no feature code declared for this method → call continuation.
///   3. Extract tenantId from the "x-tenant-id" request header.
///      If absent, skip enforcement.
///   4. Load the tenant's active license and parse its token;
///      missing or invalid → return PermissionDenied.
///   5. If the LVS state is blocking → return Unavailable.
///   6. Map the feature code to its required LicenseTier via LicenseFeatureMap;
///      if actual tier is insufficient → return PermissionDenied.
///   7. Otherwise → call continuation.
/// </summary>
public sealed class LicenseGatingInterceptor : Interceptor
{
    // Cache: ServiceMethod FullName → feature code (built once from reflection scan)
    private static readonly ConcurrentDictionary<string, string?> _featureMap = new();
    /// <summary>
    /// Stays 0 until the first EnsureMapBuilt call swaps it to 1; Interlocked.Exchange lets exactly
    /// one caller per process run the scan.
    /// </summary>
    private static int _mapBuilt = 0;

    // gRPC methods that are always exempt (health checks)
    private static readonly HashSet<string> ExemptPrefixes = new(StringComparer.OrdinalIgnoreCase)
    {
        "/grpc.health.v1.Health",
        "/privetec.zennerel.v1.HealthService",
    };

    private readonly ILicenseRepository                        _licenseRepo;
    private readonly ILvsCheckinRepository                     _checkinRepo;
    /// <summary>
    /// Key handed to LicenseTokenParser when parsing the tenant's stored token.
    /// </summary>
    private readonly RsaSecurityKey                            _publicKey;
    private readonly ILogger<LicenseGatingInterceptor>         _logger;

    public LicenseGatingInterceptor(
        ILicenseRepository                          licenseRepo,
        ILvsCheckinRepository                       checkinRepo,
        RsaSecurityKey                              publicKey,
        ILogger<LicenseGatingInterceptor>           logger)
    {
        _licenseRepo = licenseRepo;
        _checkinRepo = checkinRepo;
        _publicKey   = publicKey;
        _logger      = logger;
    }

    // ------------------------------------------------------------------
    // Unary
    // ------------------------------------------------------------------

    public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(
        TRequest                               request,
        ServerCallContext                      context,
        UnaryServerMethod<TRequest, TResponse> continuation)
    {
        // The check runs before the continuation; if it throws, the handler is never reached and
        // the client receives that RpcException status.
        await EnforceAsync(context);
        return await continuation(request, context);
    }

    // ------------------------------------------------------------------
    // Server streaming
    // ------------------------------------------------------------------

    public override async Task ServerStreamingServerHandler<TRequest, TResponse>(
        TRequest                                     request,
        IServerStreamWriter<TResponse>               responseStream,
        ServerCallContext                            context,
        ServerStreamingServerMethod<TRequest, TResponse> continuation)
    {
        // For streaming calls the check happens once, when the call starts, before any message is
        // read or written.
        await EnforceAsync(context);
        await continuation(request, responseStream, context);
    }

    // ------------------------------------------------------------------
    // Client streaming
    // ------------------------------------------------------------------

    public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest>                              requestStream,
        ServerCallContext                                         context,
        ClientStreamingServerMethod<TRequest, TResponse>          continuation)
    {
        await EnforceAsync(context);
        return await continuation(requestStream, context);
    }

    // ------------------------------------------------------------------
    // Duplex streaming
    // ------------------------------------------------------------------

    public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest>                                          requestStream,
        IServerStreamWriter<TResponse>                                        responseStream,
        ServerCallContext                                                     context,
        DuplexStreamingServerMethod<TRequest, TResponse>                      continuation)
    {
        await EnforceAsync(context);
        await continuation(requestStream, responseStream, context);
    }

    // ------------------------------------------------------------------
    // Core enforcement
    // ------------------------------------------------------------------

    private async Task EnforceAsync(ServerCallContext context)
    {
        // This is the full method path, such as "/pkg.Service/Method", the same form
        // BuildMethodPath produces for map keys.
        var method = context.Method;

        // Always allow exempt infrastructure paths
        if (ExemptPrefixes.Any(p => method.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
            return;

        // Ensure the feature map is built (first call only)
        EnsureMapBuilt();

        // Look up the required feature code for this method
        if (!_featureMap.TryGetValue(method, out var featureCode) || string.IsNullOrEmpty(featureCode))
            return; // No license requirement declared for this method

        // --- Extract tenantId from request metadata ---
        var tenantId = context.RequestHeaders
            .FirstOrDefault(h => h.Key == "x-tenant-id")?.Value;

        // The header lookup above matches the key with plain ==, so only the exact name
        // "x-tenant-id" is found and the first such entry wins. A missing or empty value skips
        // every license check.
        if (string.IsNullOrEmpty(tenantId))
        {
            // Cannot enforce without a tenant context — allow through
            _logger.LogDebug("LicenseGatingInterceptor: no x-tenant-id header for {Method}.", method);
            return;
        }

        // Uses the call's own token, so a client cancelling the call also cancels the repository
        // queries.
        var ct = context.CancellationToken;

        try
        {
            // --- Load active license ---
            var licenseRow = await _licenseRepo.GetActiveLicenseAsync(tenantId, ct);
            // Null here means the tenant has no assigned token flagged SignatureValid, as filtered
            // by LicenseRepository.
            if (licenseRow is null)
            {
                throw new RpcException(new Status(StatusCode.PermissionDenied,
                    "license_insufficient:no_active_license"));
            }

            // --- Parse and validate token signature ---
            LicenseClaims claims;
            try
            {
                // Only LicenseTokenException is mapped to a denial here; any other parse exception
                // reaches the general catch below, and the call is let through.
                claims = LicenseTokenParser.Parse(licenseRow.TokenRaw, _publicKey);
            }
            catch (LicenseTokenException)
            {
                throw new RpcException(new Status(StatusCode.PermissionDenied,
                    "license_insufficient:invalid_token"));
            }

            // --- LVS state check (blocking = always deny) ---
            Guid.TryParse(tenantId, out var tenantGuid);
            var lastCheckin = await _checkinRepo.GetLastSuccessfulCheckinAsync(tenantGuid, ct);
            var now         = DateTime.UtcNow;
            // An expired token forces the Expired state whatever the check-in history; otherwise
            // the state is computed from the last successful check-in and the current UTC time.
            var lvsState    = claims.IsExpired
                ? LicenseState.Expired
                : LvsStateMachine.ComputeState(lastCheckin, now);

            if (LvsStateMachine.IsBlocking(lvsState))
            {
                // Unavailable rather than PermissionDenied keeps a held license distinguishable
                // from a tier shortfall.
                throw new RpcException(new Status(StatusCode.Unavailable,
                    "license_on_hold"));
            }

            // --- Tier enforcement ---
            var actualTier   = StringToTier(claims.Tier);
            // Example: "msp_tenancy" requires Msp, so a token whose Tier is "enterprise" is denied
            // with required_tier=Msp.
            var requiredTier = LicenseFeatureMap.RequiredTierFor(featureCode);

            if (!LicenseFeatureMap.IsTierSufficient(actualTier, requiredTier))
            {
                _logger.LogWarning(
                    "LicenseGatingInterceptor: denied {Method} for tenant {TenantId} " +
                    "feature={Feature} required={Required} actual={Actual}.",
                    method, tenantId, featureCode, requiredTier, actualTier);

                throw new RpcException(new Status(StatusCode.PermissionDenied,
                    $"license_insufficient:required_tier={requiredTier}"));
            }
        }
        catch (RpcException)
        {
            // Rethrowing keeps the status codes chosen above. Without this clause, the general
            // catch below would swallow them and allow the call.
            throw; // Propagate gRPC status exceptions unchanged
        }
        catch (Exception ex)
        {
            // Unexpected error during enforcement — log but do NOT block the call
            _logger.LogError(ex,
                "LicenseGatingInterceptor: unexpected error checking {Method}.", method);
            // Fail open: allow the call through so a database outage doesn't deny all traffic
        }
    }

    // ------------------------------------------------------------------
    // Map builder — scans gRPC service implementations for the attribute
    // ------------------------------------------------------------------

    /// <summary>
    /// Builds the method → feature-code cache on first use.
    /// Scans all loaded assemblies for gRPC service implementations
    /// (i.e. subclasses of *ServiceBase) that carry [RequiresFeature].
    ///
    /// Reflection runs once, on first use, so the per-call overhead is just
    /// a ConcurrentDictionary lookup.
    /// </summary>
    private static void EnsureMapBuilt()
    {
        // Only build once
        if (Interlocked.Exchange(ref _mapBuilt, 1) != 0) return;

        // Only assemblies already loaded when the first call arrives are scanned; types in
        // assemblies loaded later are never added to the map.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            try
            {
                // A failure inside one assembly drops the rest of that assembly but does not stop
                // the scan of the others.
                ScanAssembly(assembly);
            }
            catch
            {
                // Some assemblies may fail reflection — safe to ignore
            }
        }
    }

    private static void ScanAssembly(Assembly assembly)
    {
        // GetTypes throws if some types fail to load, and the caller's catch then skips this whole
        // assembly.
        foreach (var type in assembly.GetTypes())
        {
            // Look for implementations of gRPC service base classes
            if (!IsGrpcServiceImpl(type)) continue;

            // Class-level attribute applies to all methods without a per-method attr
            var classAttr = type.GetCustomAttribute<RequiresFeatureAttribute>();

            // DeclaredOnly restricts the scan to methods written on the implementation type
            // itself, so the RPC overrides are found but inherited members are not.
            foreach (var method in type.GetMethods(
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // A method-level attribute takes precedence over the class-level one; with
                // neither, the method has no requirement.
                var methodAttr = method.GetCustomAttribute<RequiresFeatureAttribute>()
                              ?? classAttr;

                if (methodAttr is null) continue;

                // The gRPC generated code derives method full names from the proto namespace
                // We derive it from the service base class + method name
                var methodPath = BuildMethodPath(type, method.Name);
                // TryAdd keeps the first feature code seen when two implementations resolve to the
                // same path.
                if (methodPath is not null)
                    _featureMap.TryAdd(methodPath, methodAttr.FeatureCode);
            }
        }
    }

    private static bool IsGrpcServiceImpl(Type type)
    {
        // Abstract types and interfaces are skipped, so only concrete implementations are
        // registered.
        if (type.IsAbstract || type.IsInterface) return false;

        // gRPC generated service base classes have names ending in "ServiceBase"
        var nextType = type.BaseType;
        while (nextType is not null)
        {
            // Matching is by name suffix anywhere in the inheritance chain, so any class deriving
            // from a type whose name ends in ServiceBase qualifies.
            if (nextType.Name.EndsWith("ServiceBase", StringComparison.Ordinal))
                return true;
            nextType = nextType.BaseType;
        }
        return false;
    }

    /// <summary>
    /// Attempts to derive the gRPC method path e.g. "/namespace.ServiceName/MethodName"
    /// from reflection metadata on the service base class.
    /// </summary>
    private static string? BuildMethodPath(Type serviceType, string methodName)
    {
        try
        {
            // The service base class is nested in the generated service type
            var baseType = serviceType.BaseType;
            // Only the immediate base type is examined. Path resolution therefore succeeds only
            // when the implementation derives directly from a base nested inside a type with a
            // static Descriptor; otherwise null is returned and the method is not mapped.
            if (baseType is null) return null;

            // The enclosing generated service type has a static Descriptor property
            var enclosing = baseType.DeclaringType;
            if (enclosing is null) return null;

            var descriptorProp = enclosing.GetProperty("Descriptor",
                BindingFlags.Public | BindingFlags.Static);
            if (descriptorProp is null) return null;

            // Descriptor and its FullName are both read through reflection. Example: a FullName of
            // "pkg.Greeter" and method SayHello give "/pkg.Greeter/SayHello".
            var descriptor = descriptorProp.GetValue(null);
            // FullName property on ServiceDescriptor
            var fullNameProp = descriptor?.GetType().GetProperty("FullName");
            var fullName     = fullNameProp?.GetValue(descriptor) as string;

            if (string.IsNullOrEmpty(fullName)) return null;
            return $"/{fullName}/{methodName}";
        }
        catch
        {
            // Any reflection failure leaves the method out of the map, so it has no license
            // requirement.
            return null;
        }
    }

    private static LicenseTier StringToTier(string tier)
    {
        // Case-insensitive, so "Enterprise" and "ENTERPRISE" both map to Enterprise; any other
        // text becomes Unspecified, which fails every named tier requirement.
        return tier.ToLowerInvariant() switch
        {
            "standard"   => LicenseTier.Standard,
            "enterprise" => LicenseTier.Enterprise,
            "msp"        => LicenseTier.Msp,
            _            => LicenseTier.Unspecified,
        };
    }
}
