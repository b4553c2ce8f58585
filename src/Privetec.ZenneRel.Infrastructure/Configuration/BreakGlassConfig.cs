namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class BreakGlassConfig
{
    public bool RequireHardwareKey { get; set; }

    public bool MonitorAccountEnabled { get; set; } = true;
    public int MonitorPasswordRotationDays { get; set; } = 7;
    /// <summary>
    /// Comma or list format of this string is not parsed here; the default permits only loopback.
    /// </summary>
    public string MonitorAllowedIps { get; set; } = "127.0.0.1";

    public bool EmergencyAccountEnabled { get; set; } = true;
    public int EmergencySessionTimeoutMinutes { get; set; } = 60;
    public string EmergencyAllowedIps { get; set; } = "127.0.0.1";

    public bool VendorSupportEnabled { get; set; } = true;
    /// <summary>
    /// Upper bound in minutes on a vendor support session; default two hours.
    /// </summary>
    public int VendorSupportMaxMinutes { get; set; } = 120;
}
