/*
 * Holds notification delivery settings; by default a delivery is attempted once with a ten-second
 * timeout.
 */
namespace Privetec.ZenneRel.Infrastructure.Configuration;

public sealed class NotifConfig
{
    public int HttpTimeoutSeconds { get; set; } = 10;
    public int MaxDeliveryAttempts { get; set; } = 1;
    public bool LogDeliveryFailures { get; set; } = true;
}
