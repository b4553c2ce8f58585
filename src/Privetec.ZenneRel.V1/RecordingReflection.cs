#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {
  /// <summary>Holder for reflection information generated from recording.proto</summary>
  public static class RecordingReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never written again. The
    /// CLR finishes that constructor before any code outside it can read the field through this
    /// class, so readers never see it unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// The first read runs the static constructor. Every later read returns the same cached
    /// instance, so comparing descriptors by reference across callers works.
    /// </summary>
    public static pbr::FileDescriptor Descriptor
    {
      // A plain field read with no lazy building or locking: the CLR's type-initialisation
      // guarantee already makes the one-time setup thread-safe.
      get { return descriptor; }
    }
    /// <summary>
    /// Runs at most once, before the first use of any static member. If anything inside throws,
    /// such as malformed base64, bytes the runtime rejects, or a type or property that does not
    /// line up with the descriptor, the class is left unusable. Every later access to Descriptor
    /// then throws TypeInitializationException rather than retrying.
    /// </summary>
    static RecordingReflection() {
      // The serialized descriptor is stored as base64 text split across many string pieces.
      // Concatenating them and decoding yields the raw descriptor bytes, and
      // Convert.FromBase64String throws FormatException if the joined text is not valid base64, so
      // editing any piece by hand breaks initialisation.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9yZWNvcmRpbmcucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaH2dvb2ds",
            "ZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8aDGNvbW1vbi5wcm90byK7AQoV",
            "U3RhcnRSZWNvcmRpbmdSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSGQoRYWNjZXNzX3Nlc3Npb25f",
            "aWQYAiABKAkSOgoOcmVjb3JkaW5nX3R5cGUYAyABKA4yIi5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJlY29yZGluZ1R5cGUSGQoRZW5jcnlwdGlvbl9kZWtfaWQY",
            "BCABKAkicwoWU3RhcnRSZWNvcmRpbmdSZXNwb25zZRIwCgZzdGF0dXMYASAB",
            "KA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEhQKDHJlY29y",
            "ZGluZ19pZBgCIAEoCRIRCglmaWxlX3BhdGgYAyABKAkipgEKGEZpbmFsaXNl",
            "UmVjb3JkaW5nUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0EhQKDHJlY29yZGluZ19pZBgCIAEoCRIR",
            "CglmaWxlX3NpemUYAyABKAMSFQoNZmlsZV9jaGVja3N1bRgEIAEoCRIYChBk",
            "dXJhdGlvbl9zZWNvbmRzGAUgASgFIk0KGUZpbmFsaXNlUmVjb3JkaW5nUmVz",
            "cG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5S",
            "cFBhbVN0YXR1cyKZAgoQUmVjb3JkaW5nU3VtbWFyeRIUCgxyZWNvcmRpbmdf",
            "aWQYASABKAkSGQoRYWNjZXNzX3Nlc3Npb25faWQYAiABKAkSOgoOcmVjb3Jk",
            "aW5nX3R5cGUYAyABKA4yIi5yYXZlbnBoeXJlLnJwcGFtLnYxLlJlY29yZGlu",
            "Z1R5cGUSNAoGc3RhdHVzGAQgASgOMiQucmF2ZW5waHlyZS5ycHBhbS52MS5S",
            "ZWNvcmRpbmdTdGF0dXMSFwoPZmlsZV9zaXplX2J5dGVzGAUgASgDEhgKEGR1",
            "cmF0aW9uX3NlY29uZHMYBiABKAUSLwoLcHVyZ2VfYWZ0ZXIYByABKAsyGi5n",
            "b29nbGUucHJvdG9idWYuVGltZXN0YW1wIl0KE0dldFJlY29yZGluZ1JlcXVl",
            "c3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9y",
            "Q29udGV4dBIUCgxyZWNvcmRpbmdfaWQYAiABKAkiggEKFEdldFJlY29yZGlu",
            "Z1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0u",
            "djEuUnBQYW1TdGF0dXMSOAoJcmVjb3JkaW5nGAIgASgLMiUucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5SZWNvcmRpbmdTdW1tYXJ5IosBChVMaXN0UmVjb3JkaW5n",
            "c1JlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYx",
            "LkFjdG9yQ29udGV4dBIQCghncmFudF9pZBgCIAEoCRIuCgRwYWdlGAMgASgL",
            "MiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVxdWVzdCK2AQoWTGlzdFJl",
            "Y29yZGluZ3NSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzEjkKCnJlY29yZGluZ3MYAiADKAsyJS5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlJlY29yZGluZ1N1bW1hcnkSLwoEcGFnZRgD",
            "IAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuUGFnZVJlc3BvbnNlImAKFlN0",
            "cmVhbVJlY29yZGluZ1JlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIUCgxyZWNvcmRpbmdfaWQYAiAB",
            "KAkiRAoOUmVjb3JkaW5nQ2h1bmsSDwoHcGF5bG9hZBgBIAEoDBIQCghzZXF1",
            "ZW5jZRgCIAEoBRIPCgdpc19sYXN0GAMgASgIIl8KFVB1cmdlUmVjb3JkaW5n",
            "UmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEu",
            "QWN0b3JDb250ZXh0EhQKDHJlY29yZGluZ19pZBgCIAEoCSJKChZQdXJnZVJl",
            "Y29yZGluZ1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuUnBQYW1TdGF0dXMiaAoZTG9nQWNrbm93bGVkZ2VtZW50UmVx",
            "dWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0",
            "b3JDb250ZXh0EhkKEWFjY2Vzc19zZXNzaW9uX2lkGAIgASgJIk4KGkxvZ0Fj",
            "a25vd2xlZGdlbWVudFJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMqZAoNUmVjb3JkaW5nVHlwZRIe",
            "ChpSRUNPUkRJTkdfVFlQRV9VTlNQRUNJRklFRBAAEhsKF1JFQ09SRElOR19U",
            "WVBFX1RFUk1JTkFMEAESFgoSUkVDT1JESU5HX1RZUEVfUkRQEAIqrgEKD1Jl",
            "Y29yZGluZ1N0YXR1cxIgChxSRUNPUkRJTkdfU1RBVFVTX1VOU1BFQ0lGSUVE",
            "EAASHgoaUkVDT1JESU5HX1NUQVRVU19SRUNPUkRJTkcQARIeChpSRUNPUkRJ",
            "TkdfU1RBVFVTX0ZJTkFMSVNFRBACEhwKGFJFQ09SRElOR19TVEFUVVNfQ09S",
            "UlVQVBADEhsKF1JFQ09SRElOR19TVEFUVVNfUFVSR0VEEAQykQYKF1Nlc3Np",
            "b25SZWNvcmRpbmdTZXJ2aWNlEmkKDlN0YXJ0UmVjb3JkaW5nEioucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5TdGFydFJlY29yZGluZ1JlcXVlc3QaKy5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlN0YXJ0UmVjb3JkaW5nUmVzcG9uc2UScgoRRmluYWxp",
            "c2VSZWNvcmRpbmcSLS5yYXZlbnBoeXJlLnJwcGFtLnYxLkZpbmFsaXNlUmVj",
            "b3JkaW5nUmVxdWVzdBouLnJhdmVucGh5cmUucnBwYW0udjEuRmluYWxpc2VS",
            "ZWNvcmRpbmdSZXNwb25zZRJjCgxHZXRSZWNvcmRpbmcSKC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkdldFJlY29yZGluZ1JlcXVlc3QaKS5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLkdldFJlY29yZGluZ1Jlc3BvbnNlEmkKDkxpc3RSZWNvcmRpbmdz",
            "EioucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0UmVjb3JkaW5nc1JlcXVlc3Qa",
            "Ky5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RSZWNvcmRpbmdzUmVzcG9uc2US",
            "ZQoPU3RyZWFtUmVjb3JkaW5nEisucmF2ZW5waHlyZS5ycHBhbS52MS5TdHJl",
            "YW1SZWNvcmRpbmdSZXF1ZXN0GiMucmF2ZW5waHlyZS5ycHBhbS52MS5SZWNv",
            "cmRpbmdDaHVuazABEmkKDlB1cmdlUmVjb3JkaW5nEioucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5QdXJnZVJlY29yZGluZ1JlcXVlc3QaKy5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlB1cmdlUmVjb3JkaW5nUmVzcG9uc2USdQoSTG9nQWNrbm93bGVk",
            "Z2VtZW50Ei4ucmF2ZW5waHlyZS5ycHBhbS52MS5Mb2dBY2tub3dsZWRnZW1l",
            "bnRSZXF1ZXN0Gi8ucmF2ZW5waHlyZS5ycHBhbS52MS5Mb2dBY2tub3dsZWRn",
            "ZW1lbnRSZXNwb25zZUIWqgITUmF2ZW5waHlyZS5ScFBhbS5WMWIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and cross-links them with the dependency descriptors
      // passed in. Those must cover every file the bytes import, and reading their Descriptor
      // properties here runs their static constructors first. The enum type array is matched by
      // position with the top-level enums, and the message array by position with the top-level
      // messages, so both must follow declaration order in the descriptor. Each name array lists
      // C# property names by field index, used to bind field accessors. For example, the
      // RecordingChunk entry maps its first, second and third fields to Payload, Sequence and
      // IsLast. The trailing nulls mean no oneofs, extensions, nested enums or nested messages. A
      // renamed property or a reordered entry makes binding fail during static construction.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.RecordingType), typeof(global::Privetec.ZenneRel.V1.RecordingStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.StartRecordingRequest), global::Privetec.ZenneRel.V1.StartRecordingRequest.Parser, new[]{ "Actor", "AccessSessionId", "RecordingType", "EncryptionDekId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.StartRecordingResponse), global::Privetec.ZenneRel.V1.StartRecordingResponse.Parser, new[]{ "Status", "RecordingId", "FilePath" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.FinaliseRecordingRequest), global::Privetec.ZenneRel.V1.FinaliseRecordingRequest.Parser, new[]{ "Actor", "RecordingId", "FileSize", "FileChecksum", "DurationSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.FinaliseRecordingResponse), global::Privetec.ZenneRel.V1.FinaliseRecordingResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RecordingSummary), global::Privetec.ZenneRel.V1.RecordingSummary.Parser, new[]{ "RecordingId", "AccessSessionId", "RecordingType", "Status", "FileSizeBytes", "DurationSeconds", "PurgeAfter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetRecordingRequest), global::Privetec.ZenneRel.V1.GetRecordingRequest.Parser, new[]{ "Actor", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetRecordingResponse), global::Privetec.ZenneRel.V1.GetRecordingResponse.Parser, new[]{ "Status", "Recording" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListRecordingsRequest), global::Privetec.ZenneRel.V1.ListRecordingsRequest.Parser, new[]{ "Actor", "GrantId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListRecordingsResponse), global::Privetec.ZenneRel.V1.ListRecordingsResponse.Parser, new[]{ "Status", "Recordings", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.StreamRecordingRequest), global::Privetec.ZenneRel.V1.StreamRecordingRequest.Parser, new[]{ "Actor", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RecordingChunk), global::Privetec.ZenneRel.V1.RecordingChunk.Parser, new[]{ "Payload", "Sequence", "IsLast" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PurgeRecordingRequest), global::Privetec.ZenneRel.V1.PurgeRecordingRequest.Parser, new[]{ "Actor", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PurgeRecordingResponse), global::Privetec.ZenneRel.V1.PurgeRecordingResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.LogAcknowledgementRequest), global::Privetec.ZenneRel.V1.LogAcknowledgementRequest.Parser, new[]{ "Actor", "AccessSessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.LogAcknowledgementResponse), global::Privetec.ZenneRel.V1.LogAcknowledgementResponse.Parser, new[]{ "Status" }, null, null, null, null)
          }));
    }
    #endregion
  }
}
#endregion Designer generated code
