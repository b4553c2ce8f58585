namespace Privetec.ZenneRel.Services.SessionProxy;

/// <summary>Interface for writing session recording data.</summary>
public interface ISessionRecordingWriter
{
    /// <summary>Write a chunk of recording data.</summary>
    Task WriteChunkAsync(Guid sessionId, string tenantId, byte[] data, CancellationToken ct);

    /// <summary>Finalize the recording.</summary>
    Task FinalizeAsync(Guid sessionId, string tenantId, CancellationToken ct);
}
