/*
 * Walks one recording through SessionRecordingServiceImpl from start to purge. An access session
 * is created and a recording started for it. The file is then written as the session proxy would,
 * and the recording is finalised, streamed, listed, acknowledged and purged. Chunks captures what
 * StreamRecording writes, so the test can check sequence numbers, last-chunk flags and payload.
 * Actors get random user ids and only the roles given, and this drives each permission check.
 */
using Grpc.Core;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Tests.Data;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>A session recording from start to purge through SessionRecordingServiceImpl, against PostgreSQL.</summary>
public sealed class RecordingTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>, IDisposable
{
    /// <summary>
    /// Storage root for recording files; Dispose removes it along with everything the service
    /// wrote.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("zennerel-rec-").FullName;

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    /// <summary>Keeps the chunks the service streams.</summary>
    private sealed class Chunks : IServerStreamWriter<RecordingChunk>
    {
        public List<RecordingChunk> Written { get; } = [];
        public WriteOptions? WriteOptions { get; set; }
        /// <summary>
        /// Collects messages in call order with no transport, so the list order is the order the
        /// service sent them.
        /// </summary>
        public Task WriteAsync(RecordingChunk message) { Written.Add(message); return Task.CompletedTask; }
    }

    private static ActorContext Actor(params string[] roles) => new() { TenantId = "default", UserId = Guid.NewGuid().ToString(), Roles = { roles } };

    [Fact]
    public async Task Recording_is_started_finalised_streamed_acknowledged_and_purged()
    {
        var sessions = new SessionRepository(db.Tenant);
        var session = new AccessSession { GrantId = Guid.NewGuid(), UserId = Guid.NewGuid(), ResourceId = Guid.NewGuid(), SessionType = "ssh", Status = "active" };
        await sessions.CreateSessionAsync(session, "default", default);
        // With 4-byte chunks, the 9-byte file streams as chunks of 4, 4 and 1 bytes.
        var service = new SessionRecordingServiceImpl(sessions, new RecordingsConfig { StorageBasePath = _dir, ChunkSizeBytes = 4 },
            new AuditWriter(new AuditRepository(db.Tenant), new NodeConfig(), null!, NullLogger<AuditWriter>.Instance), NullLogger<SessionRecordingServiceImpl>.Instance);
        var admin = Actor("pam_admin");

        var started = await service.StartRecording(new StartRecordingRequest { Actor = admin, AccessSessionId = session.Id.ToString(), RecordingType = RecordingType.Terminal }, null!);
        Assert.Equal(ZenneRelStatus.Ok, started.Status);
        // Recording files live under root/tenant/recordingId.bin.
        Assert.Equal(Path.Combine(_dir, "default", started.RecordingId + ".bin"), started.FilePath);
        // Starting again for the same session returns the existing recording id instead of
        // creating a new one.
        Assert.Equal(started.RecordingId, (await service.StartRecording(new StartRecordingRequest { Actor = admin, AccessSessionId = session.Id.ToString() }, null!)).RecordingId);
        Assert.Equal(started.RecordingId, (await sessions.GetSessionAsync(session.Id, "default", default))!.RecordingId.ToString());

        // The session proxy writes the file; only a finalised recording streams.
        await File.WriteAllTextAsync(started.FilePath, "ls -la\r\n\n");
        var stream = new StreamRecordingRequest { Actor = Actor("audit_reviewer"), RecordingId = started.RecordingId };
        // Before finalisation, streaming throws an RpcException with FailedPrecondition instead of
        // returning a status.
        Assert.Equal(StatusCode.FailedPrecondition, (await Assert.ThrowsAsync<RpcException>(() => service.StreamRecording(stream, new Chunks(), null!))).StatusCode);
        // FileSize 9 matches the written text: "ls -la" is 6 bytes, plus CR, LF and LF.
        var finalise = new FinaliseRecordingRequest { Actor = admin, RecordingId = started.RecordingId, FileSize = 9, DurationSeconds = 42, FileChecksum = "sha256:x" };
        Assert.Equal(ZenneRelStatus.Ok, (await service.FinaliseRecording(finalise, null!)).Status);
        // A second finalise of the same recording is refused.
        Assert.Equal(ZenneRelStatus.InvalidRequest, (await service.FinaliseRecording(finalise, null!)).Status);

        var chunks = new Chunks();
        await service.StreamRecording(stream, chunks, null!);
        Assert.Equal([0, 1, 2], chunks.Written.Select(c => c.Sequence));
        Assert.Equal([false, false, true], chunks.Written.Select(c => c.IsLast));
        // The joined payloads reproduce the file byte for byte.
        Assert.Equal("ls -la\r\n\n", string.Concat(chunks.Written.Select(c => c.Payload.ToStringUtf8())));

        var got = await service.GetRecording(new GetRecordingRequest { Actor = admin, RecordingId = started.RecordingId }, null!);
        Assert.Equal((RecordingStatus.Finalised, 9L, 42), (got.Recording.Status, got.Recording.FileSizeBytes, got.Recording.DurationSeconds));
        // An actor with no roles can't read the recording.
        Assert.Equal(ZenneRelStatus.PermissionDenied, (await service.GetRecording(new GetRecordingRequest { Actor = Actor(), RecordingId = started.RecordingId }, null!)).Status);
        var listed = await service.ListRecordings(new ListRecordingsRequest { Actor = admin, GrantId = session.GrantId.ToString() }, null!);
        Assert.Equal([started.RecordingId], listed.Recordings.Select(r => r.RecordingId));

        Assert.Equal(ZenneRelStatus.Ok, (await service.LogAcknowledgement(new LogAcknowledgementRequest { Actor = admin, AccessSessionId = session.Id.ToString() }, null!)).Status);
        // Acknowledgement is checked on the stored recording for the session, not on the response.
        Assert.True((await sessions.GetRecordingBySessionIdAsync(session.Id, "default", default))!.AcknowledgementLogged);

        // audit_reviewer may stream the recording but may not purge it.
        Assert.Equal(ZenneRelStatus.PermissionDenied, (await service.PurgeRecording(new PurgeRecordingRequest { Actor = Actor("audit_reviewer"), RecordingId = started.RecordingId }, null!)).Status);
        Assert.Equal(ZenneRelStatus.Ok, (await service.PurgeRecording(new PurgeRecordingRequest { Actor = admin, RecordingId = started.RecordingId }, null!)).Status);
        // Purging deletes the file but keeps the record, now with status Purged.
        Assert.False(File.Exists(started.FilePath));
        Assert.Equal(RecordingStatus.Purged, (await service.GetRecording(new GetRecordingRequest { Actor = admin, RecordingId = started.RecordingId }, null!)).Recording.Status);
    }
}
