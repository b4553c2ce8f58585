/*
 * Holds a fixed, case-insensitive table from feature codes to the license tier each code needs,
 * plus the rule for whether a tenant's tier meets that need. Codes not in the table map to
 * Unspecified, which IsTierSufficient treats as no restriction. Tiers are not strictly ordered:
 * every tier meets Standard, but Enterprise and Msp are each met only by themselves.
 */
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Static feature-to-tier mapping.
/// This is the authoritative source for which <see cref="LicenseTier"/>
/// is required to access each named feature code.
/// </summary>
public static class LicenseFeatureMap
{
    private static readonly IReadOnlyDictionary<string, LicenseTier> Features =
        new Dictionary<string, LicenseTier>(StringComparer.OrdinalIgnoreCase)
        {
            // Enterprise features
            { "ha_clustering",      LicenseTier.Enterprise },
            { "mssql_module",       LicenseTier.Enterprise },
            { "oracle_module",      LicenseTier.Enterprise },
            { "sso_saml",           LicenseTier.Enterprise },
            { "rag_portal",         LicenseTier.Enterprise },
            { "ai_features",        LicenseTier.Enterprise },
            { "itsm_servicenow",    LicenseTier.Enterprise },

            // MSP-only features
            { "msp_tenancy",        LicenseTier.Msp },

            // Standard-or-above features (all tiers)
            { "session_recording",  LicenseTier.Standard },
            { "ad_integration",     LicenseTier.Standard },
            { "entraid_integration",LicenseTier.Standard },
            { "local_endpoint",     LicenseTier.Standard },
        };

    /// <summary>
    /// Returns the minimum <see cref="LicenseTier"/> required for the given
    /// feature code, or <see cref="LicenseTier.Unspecified"/> if the feature
    /// is not in the map (no restriction — allow all).
    /// </summary>
    public static LicenseTier RequiredTierFor(string featureCode)
    {
        // Lookup ignores case, so "HA_Clustering" finds the Enterprise entry.
        return Features.TryGetValue(featureCode, out var tier)
            ? tier
            : LicenseTier.Unspecified;
    }

    /// <summary>
    /// Returns true if <paramref name="actualTier"/> satisfies
    /// the <paramref name="requiredTier"/>.
    /// </summary>
    public static bool IsTierSufficient(LicenseTier actualTier, LicenseTier requiredTier)
    {
        // Example: RequiredTierFor("unknown_code") returns Unspecified, so any actualTier passes,
        // including Unspecified.
        if (requiredTier == LicenseTier.Unspecified) return true;

        // An actualTier of Unspecified fails every named requirement, and any required value not
        // listed here falls to the default and is denied.
        return requiredTier switch
        {
            LicenseTier.Standard   => actualTier is LicenseTier.Standard
                                                  or LicenseTier.Enterprise
                                                  or LicenseTier.Msp,
            LicenseTier.Enterprise => actualTier == LicenseTier.Enterprise,
            LicenseTier.Msp        => actualTier == LicenseTier.Msp,
            _                      => false,
        };
    }
}
