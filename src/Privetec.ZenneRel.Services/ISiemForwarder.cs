namespace Privetec.ZenneRel.Services;

/// <summary>Interface for SIEM forwarding.</summary>
public interface ISiemForwarder
{
    /// <summary>Forward a SIEM event.</summary>
    Task ForwardEventAsync(SiemEvent evt, CancellationToken ct);
}
