#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {
  #region Reflection
  /// <summary>Holder for reflection information generated from zennerel/v1/audit.proto</summary>
  public static class AuditReflection {
    #region Descriptor
    /// <summary>File descriptor for zennerel/v1/audit.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check or lazy build is needed here because the runtime runs the static constructor
      // before the first access to any static member of the class. Any caller, including message
      // types asking for their own descriptors, therefore sees a fully linked descriptor. The same
      // instance comes back on every call.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and nowhere else in this class.
    /// It stays null only while FromGeneratedCode is still running, and Descriptor cannot return it
    /// before that finishes.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain and makes other threads wait until it
    /// completes, so no locking is needed. If anything in it throws, such as a malformed base64
    /// piece or a type table that does not fit the decoded descriptor, the exception surfaces as a
    /// TypeInitializationException. From then on, every later use of AuditReflection, and of any
    /// type whose descriptor comes from it, fails the same way.
    /// </summary>
    static AuditReflection() {
      // string.Concat joins the pieces in the order written, and only the joined text is base64.
      // The break points between pieces carry no meaning, but reordering, dropping or editing any
      // piece changes the decoded bytes. Convert.FromBase64String throws FormatException if the
      // joined text has an invalid character or length. The resulting bytes are the serialized
      // descriptor that FromGeneratedCode parses below, so every name and field listed in the type
      // table must match what they encode.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgthdWRpdC5wcm90bxITcmF2ZW5waHlyZS5ycHBhbS52MRofZ29vZ2xlL3By",
            "b3RvYnVmL3RpbWVzdGFtcC5wcm90bxoMY29tbW9uLnByb3RvIoUEChZXcml0",
            "ZUF1ZGl0RW50cnlSZXF1ZXN0EhEKCXRlbmFudF9pZBgBIAEoCRIvCgtvY2N1",
            "cnJlZF9hdBgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASNAoI",
            "Y2F0ZWdvcnkYAyABKA4yIi5yYXZlbnBoeXJlLnJwcGFtLnYxLkF1ZGl0Q2F0",
            "ZWdvcnkSDgoGYWN0aW9uGAQgASgJEhAKCGFjdG9yX2lkGAUgASgJEhUKDWFj",
            "dG9yX2Rpc3BsYXkYBiABKAkSFgoOdGFyZ2V0X3VzZXJfaWQYByABKAkSGwoT",
            "dGFyZ2V0X3VzZXJfZGlzcGxheRgIIAEoCRITCgtyZXNvdXJjZV9pZBgJIAEo",
            "CRIYChByZXNvdXJjZV9kaXNwbGF5GAogASgJEhIKCnJlcXVlc3RfaWQYCyAB",
            "KAkSEAoIZ3JhbnRfaWQYDCABKAkSEgoKc2Vzc2lvbl9pZBgNIAEoCRIZChFi",
            "ZWZvcmVfc3RhdGVfanNvbhgOIAEoCRIYChBhZnRlcl9zdGF0ZV9qc29uGA8g",
            "ASgJEhIKCmlwX2FkZHJlc3MYECABKAkSMAoGcmVzdWx0GBEgASgOMiAucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5BdWRpdFJlc3VsdBIOCgZkZXRhaWwYEiABKAkS",
            "DwoHbm9kZV9pZBgTIAEoCSJdChdXcml0ZUF1ZGl0RW50cnlSZXNwb25zZRIw",
            "CgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3Rh",
            "dHVzEhAKCGVudHJ5X2lkGAIgASgJIu0BChVXcml0ZUF1dGhFbnRyeVJlcXVl",
            "c3QSEQoJdGVuYW50X2lkGAEgASgJEi8KC29jY3VycmVkX2F0GAIgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBISCgpldmVudF90eXBlGAMgASgJ",
            "Eg8KB3VzZXJfaWQYBCABKAkSGgoSdXNlcm5hbWVfYXR0ZW1wdGVkGAUgASgJ",
            "EhIKCmlwX2FkZHJlc3MYBiABKAkSFwoPbWZhX21ldGhvZF90eXBlGAcgASgJ",
            "EhIKCnNlc3Npb25faWQYCCABKAkSDgoGZGV0YWlsGAkgASgJIlwKFldyaXRl",
            "QXV0aEVudHJ5UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIQCghlbnRyeV9pZBgCIAEoCSKfAgoZ",
            "V3JpdGVTZWN1cml0eUVudHJ5UmVxdWVzdBIRCgl0ZW5hbnRfaWQYASABKAkS",
            "LwoLb2NjdXJyZWRfYXQYAiABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEhIKCmV2ZW50X3R5cGUYAyABKAkSNwoIc2V2ZXJpdHkYBCABKA4yJS5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlNlY3VyaXR5U2V2ZXJpdHkSDwoHbm9kZV9p",
            "ZBgFIAEoCRIOCgZkZXRhaWwYBiABKAkSHAoUYWZmZWN0ZWRfZW50aXR5X3R5",
            "cGUYByABKAkSGgoSYWZmZWN0ZWRfZW50aXR5X2lkGAggASgJEhYKDmFsZXJ0",
            "X3JlcXVpcmVkGAkgASgIImAKGldyaXRlU2VjdXJpdHlFbnRyeVJlc3BvbnNl",
            "EjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1T",
            "dGF0dXMSEAoIZW50cnlfaWQYAiABKAkixgIKFFF1ZXJ5QXVkaXRMb2dSZXF1",
            "ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3Rv",
            "ckNvbnRleHQSOwoPZmlsdGVyX2NhdGVnb3J5GAIgASgOMiIucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5BdWRpdENhdGVnb3J5EhcKD2ZpbHRlcl9hY3Rvcl9pZBgD",
            "IAEoCRIaChJmaWx0ZXJfcmVzb3VyY2VfaWQYBCABKAkSLQoJZnJvbV90aW1l",
            "GAUgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIrCgd0b190aW1l",
            "GAYgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIuCgRwYWdlGAcg",
            "ASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVxdWVzdCKoAgoNQXVk",
            "aXRMb2dFbnRyeRIQCghlbnRyeV9pZBgBIAEoCRIvCgtvY2N1cnJlZF9hdBgC",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASNAoIY2F0ZWdvcnkY",
            "AyABKA4yIi5yYXZlbnBoeXJlLnJwcGFtLnYxLkF1ZGl0Q2F0ZWdvcnkSDgoG",
            "YWN0aW9uGAQgASgJEhUKDWFjdG9yX2Rpc3BsYXkYBSABKAkSGwoTdGFyZ2V0",
            "X3VzZXJfZGlzcGxheRgGIAEoCRIYChByZXNvdXJjZV9kaXNwbGF5GAcgASgJ",
            "EjAKBnJlc3VsdBgIIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuQXVkaXRS",
            "ZXN1bHQSDgoGZGV0YWlsGAkgASgJIq8BChVRdWVyeUF1ZGl0TG9nUmVzcG9u",
            "c2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBh",
            "bVN0YXR1cxIzCgdlbnRyaWVzGAIgAygLMiIucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5BdWRpdExvZ0VudHJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlBhZ2VSZXNwb25zZSL+AQoTUXVlcnlBdXRoTG9nUmVxdWVzdBIw",
            "CgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250",
            "ZXh0EhYKDmZpbHRlcl91c2VyX2lkGAIgASgJEhEKCWZpbHRlcl9pcBgDIAEo",
            "CRItCglmcm9tX3RpbWUYBCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEisKB3RvX3RpbWUYBSABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEi4KBHBhZ2UYBiABKAsyIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VS",
            "ZXF1ZXN0Iq0BChRRdWVyeUF1dGhMb2dSZXNwb25zZRIwCgZzdGF0dXMYASAB",
            "KA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEjIKB2VudHJp",
            "ZXMYAiADKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkF1dGhMb2dFbnRyeRIv",
            "CgRwYWdlGAMgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVzcG9u",
            "c2UipQEKDEF1dGhMb2dFbnRyeRIQCghlbnRyeV9pZBgBIAEoCRIvCgtvY2N1",
            "cnJlZF9hdBgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASEgoK",
            "ZXZlbnRfdHlwZRgDIAEoCRIaChJ1c2VybmFtZV9hdHRlbXB0ZWQYBCABKAkS",
            "EgoKaXBfYWRkcmVzcxgFIAEoCRIOCgZkZXRhaWwYBiABKAkilwIKF1F1ZXJ5",
            "U2VjdXJpdHlMb2dSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5BY3RvckNvbnRleHQSPgoPZmlsdGVyX3NldmVyaXR5GAIg",
            "ASgOMiUucmF2ZW5waHlyZS5ycHBhbS52MS5TZWN1cml0eVNldmVyaXR5Ei0K",
            "CWZyb21fdGltZRgDIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAS",
            "KwoHdG9fdGltZRgEIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAS",
            "LgoEcGFnZRgFIAEoCzIgLnJhdmVucGh5cmUucnBwYW0udjEuUGFnZVJlcXVl",
            "c3QisgEKEFNlY3VyaXR5TG9nRW50cnkSEAoIZW50cnlfaWQYASABKAkSLwoL",
            "b2NjdXJyZWRfYXQYAiABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
            "EhIKCmV2ZW50X3R5cGUYAyABKAkSNwoIc2V2ZXJpdHkYBCABKA4yJS5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLlNlY3VyaXR5U2V2ZXJpdHkSDgoGZGV0YWlsGAUg",
            "ASgJIrUBChhRdWVyeVNlY3VyaXR5TG9nUmVzcG9uc2USMAoGc3RhdHVzGAEg",
            "ASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxI2CgdlbnRy",
            "aWVzGAIgAygLMiUucmF2ZW5waHlyZS5ycHBhbS52MS5TZWN1cml0eUxvZ0Vu",
            "dHJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VS",
            "ZXNwb25zZSK1AQoVRXhwb3J0QXVkaXRMb2dSZXF1ZXN0EjAKBWFjdG9yGAEg",
            "ASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSLQoJZnJv",
            "bV90aW1lGAIgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIrCgd0",
            "b190aW1lGAMgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIOCgZm",
            "b3JtYXQYBCABKAkiPQoTRXhwb3J0QXVkaXRMb2dDaHVuaxIPCgdwYXlsb2Fk",
            "GAEgASgMEhUKDWlzX2xhc3RfY2h1bmsYAiABKAgq3AIKDUF1ZGl0Q2F0ZWdv",
            "cnkSHgoaQVVESVRfQ0FURUdPUllfVU5TUEVDSUZJRUQQABIhCh1BVURJVF9D",
            "QVRFR09SWV9BQ0NFU1NfUkVRVUVTVBABEh8KG0FVRElUX0NBVEVHT1JZX0FD",
            "Q0VTU19HUkFOVBACEiAKHEFVRElUX0NBVEVHT1JZX0FDQ0VTU19SRVZPS0UQ",
            "AxIbChdBVURJVF9DQVRFR09SWV9BUFBST1ZBTBAEEiAKHEFVRElUX0NBVEVH",
            "T1JZX1JFU09VUkNFX01HTVQQBRIcChhBVURJVF9DQVRFR09SWV9VU0VSX01H",
            "TVQQBhIeChpBVURJVF9DQVRFR09SWV9ST0xFX0NIQU5HRRAHEiYKIkFVRElU",
            "X0NBVEVHT1JZX0NSRURFTlRJQUxfUk9UQVRJT04QCBIgChxBVURJVF9DQVRF",
            "R09SWV9NT0RVTEVfQUNUSU9OEAkqeQoLQXVkaXRSZXN1bHQSHAoYQVVESVRf",
            "UkVTVUxUX1VOU1BFQ0lGSUVEEAASGAoUQVVESVRfUkVTVUxUX1NVQ0NFU1MQ",
            "ARIYChRBVURJVF9SRVNVTFRfRkFJTFVSRRACEhgKFEFVRElUX1JFU1VMVF9Q",
            "QVJUSUFMEAMqkAEKEFNlY3VyaXR5U2V2ZXJpdHkSIQodU0VDVVJJVFlfU0VW",
            "RVJJVFlfVU5TUEVDSUZJRUQQABIaChZTRUNVUklUWV9TRVZFUklUWV9JTkZP",
            "EAESHQoZU0VDVVJJVFlfU0VWRVJJVFlfV0FSTklORxACEh4KGlNFQ1VSSVRZ",
            "X1NFVkVSSVRZX0NSSVRJQ0FMEAMyhgYKDEF1ZGl0U2VydmljZRJsCg9Xcml0",
            "ZUF1ZGl0RW50cnkSKy5yYXZlbnBoeXJlLnJwcGFtLnYxLldyaXRlQXVkaXRF",
            "bnRyeVJlcXVlc3QaLC5yYXZlbnBoeXJlLnJwcGFtLnYxLldyaXRlQXVkaXRF",
            "bnRyeVJlc3BvbnNlEmkKDldyaXRlQXV0aEVudHJ5EioucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5Xcml0ZUF1dGhFbnRyeVJlcXVlc3QaKy5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLldyaXRlQXV0aEVudHJ5UmVzcG9uc2USdQoSV3JpdGVTZWN1cml0",
            "eUVudHJ5Ei4ucmF2ZW5waHlyZS5ycHBhbS52MS5Xcml0ZVNlY3VyaXR5RW50",
            "cnlSZXF1ZXN0Gi8ucmF2ZW5waHlyZS5ycHBhbS52MS5Xcml0ZVNlY3VyaXR5",
            "RW50cnlSZXNwb25zZRJmCg1RdWVyeUF1ZGl0TG9nEikucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5RdWVyeUF1ZGl0TG9nUmVxdWVzdBoqLnJhdmVucGh5cmUucnBw",
            "YW0udjEuUXVlcnlBdWRpdExvZ1Jlc3BvbnNlEmMKDFF1ZXJ5QXV0aExvZxIo",
            "LnJhdmVucGh5cmUucnBwYW0udjEuUXVlcnlBdXRoTG9nUmVxdWVzdBopLnJh",
            "dmVucGh5cmUucnBwYW0udjEuUXVlcnlBdXRoTG9nUmVzcG9uc2USbwoQUXVl",
            "cnlTZWN1cml0eUxvZxIsLnJhdmVucGh5cmUucnBwYW0udjEuUXVlcnlTZWN1",
            "cml0eUxvZ1JlcXVlc3QaLS5yYXZlbnBoeXJlLnJwcGFtLnYxLlF1ZXJ5U2Vj",
            "dXJpdHlMb2dSZXNwb25zZRJoCg5FeHBvcnRBdWRpdExvZxIqLnJhdmVucGh5",
            "cmUucnBwYW0udjEuRXhwb3J0QXVkaXRMb2dSZXF1ZXN0GigucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5FeHBvcnRBdWRpdExvZ0NodW5rMAFCFqoCE1JhdmVucGh5",
            "cmUuUnBQYW0uVjFiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::Privetec.ZenneRel.V1.AuditCategory), typeof(global::Privetec.ZenneRel.V1.AuditResult), typeof(global::Privetec.ZenneRel.V1.SecuritySeverity), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteAuditEntryRequest), global::Privetec.ZenneRel.V1.WriteAuditEntryRequest.Parser, new[]{ "TenantId", "OccurredAt", "Category", "Action", "ActorId", "ActorDisplay", "TargetUserId", "TargetUserDisplay", "ResourceId", "ResourceDisplay", "RequestId", "GrantId", "SessionId", "BeforeStateJson", "AfterStateJson", "IpAddress", "Result", "Detail", "NodeId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteAuditEntryResponse), global::Privetec.ZenneRel.V1.WriteAuditEntryResponse.Parser, new[]{ "Status", "EntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteAuthEntryRequest), global::Privetec.ZenneRel.V1.WriteAuthEntryRequest.Parser, new[]{ "TenantId", "OccurredAt", "EventType", "UserId", "UsernameAttempted", "IpAddress", "MfaMethodType", "SessionId", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteAuthEntryResponse), global::Privetec.ZenneRel.V1.WriteAuthEntryResponse.Parser, new[]{ "Status", "EntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteSecurityEntryRequest), global::Privetec.ZenneRel.V1.WriteSecurityEntryRequest.Parser, new[]{ "TenantId", "OccurredAt", "EventType", "Severity", "NodeId", "Detail", "AffectedEntityType", "AffectedEntityId", "AlertRequired" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteSecurityEntryResponse), global::Privetec.ZenneRel.V1.WriteSecurityEntryResponse.Parser, new[]{ "Status", "EntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QueryAuditLogRequest), global::Privetec.ZenneRel.V1.QueryAuditLogRequest.Parser, new[]{ "Actor", "FilterCategory", "FilterActorId", "FilterResourceId", "FromTime", "ToTime", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AuditLogEntry), global::Privetec.ZenneRel.V1.AuditLogEntry.Parser, new[]{ "EntryId", "OccurredAt", "Category", "Action", "ActorDisplay", "TargetUserDisplay", "ResourceDisplay", "Result", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QueryAuditLogResponse), global::Privetec.ZenneRel.V1.QueryAuditLogResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QueryAuthLogRequest), global::Privetec.ZenneRel.V1.QueryAuthLogRequest.Parser, new[]{ "Actor", "FilterUserId", "FilterIp", "FromTime", "ToTime", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QueryAuthLogResponse), global::Privetec.ZenneRel.V1.QueryAuthLogResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AuthLogEntry), global::Privetec.ZenneRel.V1.AuthLogEntry.Parser, new[]{ "EntryId", "OccurredAt", "EventType", "UsernameAttempted", "IpAddress", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QuerySecurityLogRequest), global::Privetec.ZenneRel.V1.QuerySecurityLogRequest.Parser, new[]{ "Actor", "FilterSeverity", "FromTime", "ToTime", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SecurityLogEntry), global::Privetec.ZenneRel.V1.SecurityLogEntry.Parser, new[]{ "EntryId", "OccurredAt", "EventType", "Severity", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.QuerySecurityLogResponse), global::Privetec.ZenneRel.V1.QuerySecurityLogResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ExportAuditLogRequest), global::Privetec.ZenneRel.V1.ExportAuditLogRequest.Parser, new[]{ "Actor", "FromTime", "ToTime", "Format" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ExportAuditLogChunk), global::Privetec.ZenneRel.V1.ExportAuditLogChunk.Parser, new[]{ "Payload", "IsLastChunk" }, null, null, null, null)
          }));
    }
    #endregion
  }
  #endregion
}

#endregion Designer generated code
