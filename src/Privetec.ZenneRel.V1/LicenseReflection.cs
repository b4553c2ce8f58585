#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from license.proto</summary>
  public static partial class LicenseReflection {

    #region Descriptor
    /// <summary>File descriptor for license.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field assigned in the static constructor. C# runs that constructor before any
      // static member of the class is first used, so callers never see the field's initial null.
      // Every read returns the same instance, so reference comparisons between reads hold. If the
      // constructor threw, for instance on malformed Base64 or on a descriptor that cannot be
      // linked to its dependencies, each read of this property throws TypeInitializationException
      // instead of returning a value.
      get { return descriptor; }
    }
    /// <summary>
    /// Holds the single FileDescriptor for the file. It starts as null and is assigned only as the
    /// last step of the static constructor, after decoding and linking have both succeeded, so a
    /// partly built descriptor is never stored here. Because the field is private and the property
    /// has only a getter, no code outside this class can replace the descriptor once it is built.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this type initializer at most once, on the first access to any static
    /// member of the class, and makes other threads that touch the class wait until it finishes.
    /// Its steps must stay in this order: the text is decoded to bytes first, and then
    /// FileDescriptor.FromGeneratedCode parses those bytes. Reading the two dependency Descriptor
    /// properties inside that call runs the Timestamp and common reflection initializers first.
    /// That way both of those descriptors exist before this one is linked against them.
    /// </summary>
    static LicenseReflection() {
      // string.Concat joins the fragments into one Base64 text, and Convert.FromBase64String then
      // turns that text into the serialized descriptor bytes. Splitting the text has no effect on
      // the result, because concatenation is exact. The fragments must stay unchanged and in this
      // order. A dropped, altered or reordered fragment can make decoding fail with
      // FormatException, or can produce bytes that no longer describe these messages. Either
      // failure escapes the static constructor and makes the class unusable for the rest of the
      // process.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1saWNlbnNlLnByb3RvEhNyYXZlbnBoeXJlLnJwcGFtLnYxGh9nb29nbGUv",
            "cHJvdG9idWYvdGltZXN0YW1wLnByb3RvGgxjb21tb24ucHJvdG8ibgoUSW1w",
            "b3J0TGljZW5zZVJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkFjdG9yQ29udGV4dBIRCgl0b2tlbl9yYXcYAiABKAkSEQoJ",
            "dGVuYW50X2lkGAMgASgJIsoCCg1MaWNlbnNlQ2xhaW1zEhkKEXRva2VuX2Zp",
            "bmdlcnByaW50GAEgASgJEhAKCG9yZ19uYW1lGAIgASgJEi4KBHRpZXIYAyAB",
            "KA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpY2Vuc2VUaWVyEhEKCW1heF91",
            "c2VycxgEIAEoBRIVCg1tYXhfcmVzb3VyY2VzGAUgASgFEhEKCW1heF9ub2Rl",
            "cxgGIAEoBRITCgttYXhfdGVuYW50cxgHIAEoBRIuCgp2YWxpZF9mcm9tGAgg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIuCgpleHBpcmVzX2F0",
            "GAkgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIPCgdtb2R1bGVz",
            "GAogAygJEhkKEW5vZGVfZmluZ2VycHJpbnRzGAsgAygJIq0BChVJbXBvcnRM",
            "aWNlbnNlUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5ScFBhbVN0YXR1cxIYChBsaWNlbnNlX3Rva2VuX2lkGAIgASgJ",
            "EjIKBmNsYWltcxgDIAEoCzIiLnJhdmVucGh5cmUucnBwYW0udjEuTGljZW5z",
            "ZUNsYWltcxIUCgxlcnJvcl9kZXRhaWwYBCABKAkimgIKEkxpY2Vuc2VTdGF0",
            "ZURldGFpbBIYChBsaWNlbnNlX3Rva2VuX2lkGAEgASgJEjIKBmNsYWltcxgC",
            "IAEoCzIiLnJhdmVucGh5cmUucnBwYW0udjEuTGljZW5zZUNsYWltcxIwCgVz",
            "dGF0ZRgDIAEoDjIhLnJhdmVucGh5cmUucnBwYW0udjEuTGljZW5zZVN0YXRl",
            "EjMKD2xhc3RfY2hlY2tpbl9hdBgEIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5U",
            "aW1lc3RhbXASMwoPbmV4dF9jaGVja2luX2F0GAUgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBIaChJkYXlzX3VudGlsX29uX2hvbGQYBiABKAUi",
            "KwoWR2V0TGljZW5zZVN0YXRlUmVxdWVzdBIRCgl0ZW5hbnRfaWQYASABKAki",
            "hAEKF0dldExpY2Vuc2VTdGF0ZVJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIg",
            "LnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSNwoGZGV0YWlsGAIg",
            "ASgLMicucmF2ZW5waHlyZS5ycHBhbS52MS5MaWNlbnNlU3RhdGVEZXRhaWwi",
            "RwocQ2hlY2tGZWF0dXJlUGVybWl0dGVkUmVxdWVzdBIRCgl0ZW5hbnRfaWQY",
            "ASABKAkSFAoMZmVhdHVyZV9jb2RlGAIgASgJIrMBCh1DaGVja0ZlYXR1cmVQ",
            "ZXJtaXR0ZWRSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzEhEKCXBlcm1pdHRlZBgCIAEoCBI3Cg1y",
            "ZXF1aXJlZF90aWVyGAMgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5MaWNl",
            "bnNlVGllchIUCgxlcnJvcl9kZXRhaWwYBCABKAkiXAoaQ2hlY2tDYXBhY2l0",
            "eUxpbWl0c1JlcXVlc3QSEQoJdGVuYW50X2lkGAEgASgJEhUKDXJlc291cmNl",
            "X3R5cGUYAiABKAkSFAoMYWRkaW5nX2NvdW50GAMgASgFIqYBChtDaGVja0Nh",
            "cGFjaXR5TGltaXRzUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIUCgx3aXRoaW5fbGltaXQYAiAB",
            "KAgSFQoNYXRfc29mdF9saW1pdBgDIAEoCBIVCg1jdXJyZW50X2NvdW50GAQg",
            "ASgFEhEKCW1heF9jb3VudBgFIAEoBSJcChVUcmlnZ2VyQ2hlY2tpblJlcXVl",
            "c3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9y",
            "Q29udGV4dBIRCgl0ZW5hbnRfaWQYAiABKAkikgEKFlRyaWdnZXJDaGVja2lu",
            "UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5ScFBhbVN0YXR1cxIOCgZyZXN1bHQYAiABKAkSNgoLc3RhdGVfYWZ0ZXIY",
            "AyABKA4yIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpY2Vuc2VTdGF0ZSJdChhH",
            "ZXRDaGVja2luSGlzdG9yeVJlcXVlc3QSEQoJdGVuYW50X2lkGAEgASgJEi4K",
            "BHBhZ2UYAiABKAsyIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXF1ZXN0",
            "IsIBChNDaGVja2luSGlzdG9yeUVudHJ5EjAKDGF0dGVtcHRlZF9hdBgBIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDgoGcmVzdWx0GAIgASgJ",
            "EhQKDGx2c19lbmRwb2ludBgDIAEoCRIbChNjbG9ja19kcmlmdF9zZWNvbmRz",
            "GAQgASgFEjYKC3N0YXRlX2FmdGVyGAUgASgOMiEucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5MaWNlbnNlU3RhdGUiuQEKGUdldENoZWNraW5IaXN0b3J5UmVzcG9u",
            "c2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBh",
            "bVN0YXR1cxI5CgdlbnRyaWVzGAIgAygLMigucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5DaGVja2luSGlzdG9yeUVudHJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlBhZ2VSZXNwb25zZSIZChdHZXRWYWxpZGF0ZWRUaW1l",
            "UmVxdWVzdCLoAQoYR2V0VmFsaWRhdGVkVGltZVJlc3BvbnNlEjAKBnN0YXR1",
            "cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSMQoN",
            "dmFsaWRhdGVkX3V0YxgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3Rh",
            "bXASGQoRbnRwX2RyaWZ0X3NlY29uZHMYAyABKAUSGQoRbHZzX2RyaWZ0X3Nl",
            "Y29uZHMYBCABKAUSGwoTdGltZV9taXNtYXRjaF9hbGVydBgFIAEoCBIUCgxz",
            "b3VyY2VzX3VzZWQYBiABKAkiMwoeUGVyZm9ybVNjaGVkdWxlZENoZWNraW5S",
            "ZXF1ZXN0EhEKCXRlbmFudF9pZBgBIAEoCSKLAQofUGVyZm9ybVNjaGVkdWxl",
            "ZENoZWNraW5SZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzEjYKC3N0YXRlX2FmdGVyGAIgASgOMiEu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5MaWNlbnNlU3RhdGUytwcKDkxpY2Vuc2VT",
            "ZXJ2aWNlEmYKDUltcG9ydExpY2Vuc2USKS5yYXZlbnBoeXJlLnJwcGFtLnYx",
            "LkltcG9ydExpY2Vuc2VSZXF1ZXN0GioucmF2ZW5waHlyZS5ycHBhbS52MS5J",
            "bXBvcnRMaWNlbnNlUmVzcG9uc2USbAoPR2V0TGljZW5zZVN0YXRlEisucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5HZXRMaWNlbnNlU3RhdGVSZXF1ZXN0GiwucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5HZXRMaWNlbnNlU3RhdGVSZXNwb25zZRJ+ChVD",
            "aGVja0ZlYXR1cmVQZXJtaXR0ZWQSMS5yYXZlbnBoeXJlLnJwcGFtLnYxLkNo",
            "ZWNrRmVhdHVyZVBlcm1pdHRlZFJlcXVlc3QaMi5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLkNoZWNrRmVhdHVyZVBlcm1pdHRlZFJlc3BvbnNlEngKE0NoZWNrQ2Fw",
            "YWNpdHlMaW1pdHMSLy5yYXZlbnBoeXJlLnJwcGFtLnYxLkNoZWNrQ2FwYWNp",
            "dHlMaW1pdHNSZXF1ZXN0GjAucmF2ZW5waHlyZS5ycHBhbS52MS5DaGVja0Nh",
            "cGFjaXR5TGltaXRzUmVzcG9uc2USaQoOVHJpZ2dlckNoZWNraW4SKi5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLlRyaWdnZXJDaGVja2luUmVxdWVzdBorLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuVHJpZ2dlckNoZWNraW5SZXNwb25zZRJyChFHZXRD",
            "aGVja2luSGlzdG9yeRItLnJhdmVucGh5cmUucnBwYW0udjEuR2V0Q2hlY2tp",
            "bkhpc3RvcnlSZXF1ZXN0Gi4ucmF2ZW5waHlyZS5ycHBhbS52MS5HZXRDaGVj",
            "a2luSGlzdG9yeVJlc3BvbnNlEm8KEEdldFZhbGlkYXRlZFRpbWUSLC5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLkdldFZhbGlkYXRlZFRpbWVSZXF1ZXN0Gi0ucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5HZXRWYWxpZGF0ZWRUaW1lUmVzcG9uc2UShAEK",
            "F1BlcmZvcm1TY2hlZHVsZWRDaGVja2luEjMucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5QZXJmb3JtU2NoZWR1bGVkQ2hlY2tpblJlcXVlc3QaNC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlBlcmZvcm1TY2hlZHVsZWRDaGVja2luUmVzcG9uc2VCFqoC",
            "E1JhdmVucGh5cmUuUnBQYW0uVjFiBnByb3RvMw=="));
      // Links the decoded bytes against the Timestamp and common file descriptors, which resolve
      // the type references inside the bytes. It then pairs each message declared there with a CLR
      // type, its parser and its property names. The pairing is by position: the nth entry matches
      // the nth message, and each name array follows field order, so entries and names must not be
      // reordered. The outer nulls register no file-level enum types or extensions. In each entry,
      // the trailing nulls cover oneofs, nested enums, extensions and nested messages.
      // GetValidatedTimeRequest passes null names because it has no fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ImportLicenseRequest), global::Privetec.ZenneRel.V1.ImportLicenseRequest.Parser, new[]{ "Actor", "TokenRaw", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.LicenseClaims), global::Privetec.ZenneRel.V1.LicenseClaims.Parser, new[]{ "TokenFingerprint", "OrgName", "Tier", "MaxUsers", "MaxResources", "MaxNodes", "MaxTenants", "ValidFrom", "ExpiresAt", "Modules", "NodeFingerprints" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ImportLicenseResponse), global::Privetec.ZenneRel.V1.ImportLicenseResponse.Parser, new[]{ "Status", "LicenseTokenId", "Claims", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.LicenseStateDetail), global::Privetec.ZenneRel.V1.LicenseStateDetail.Parser, new[]{ "LicenseTokenId", "Claims", "State", "LastCheckinAt", "NextCheckinAt", "DaysUntilOnHold" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetLicenseStateRequest), global::Privetec.ZenneRel.V1.GetLicenseStateRequest.Parser, new[]{ "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetLicenseStateResponse), global::Privetec.ZenneRel.V1.GetLicenseStateResponse.Parser, new[]{ "Status", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckFeaturePermittedRequest), global::Privetec.ZenneRel.V1.CheckFeaturePermittedRequest.Parser, new[]{ "TenantId", "FeatureCode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckFeaturePermittedResponse), global::Privetec.ZenneRel.V1.CheckFeaturePermittedResponse.Parser, new[]{ "Status", "Permitted", "RequiredTier", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckCapacityLimitsRequest), global::Privetec.ZenneRel.V1.CheckCapacityLimitsRequest.Parser, new[]{ "TenantId", "ResourceType", "AddingCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckCapacityLimitsResponse), global::Privetec.ZenneRel.V1.CheckCapacityLimitsResponse.Parser, new[]{ "Status", "WithinLimit", "AtSoftLimit", "CurrentCount", "MaxCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TriggerCheckinRequest), global::Privetec.ZenneRel.V1.TriggerCheckinRequest.Parser, new[]{ "Actor", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TriggerCheckinResponse), global::Privetec.ZenneRel.V1.TriggerCheckinResponse.Parser, new[]{ "Status", "Result", "StateAfter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetCheckinHistoryRequest), global::Privetec.ZenneRel.V1.GetCheckinHistoryRequest.Parser, new[]{ "TenantId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckinHistoryEntry), global::Privetec.ZenneRel.V1.CheckinHistoryEntry.Parser, new[]{ "AttemptedAt", "Result", "LvsEndpoint", "ClockDriftSeconds", "StateAfter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetCheckinHistoryResponse), global::Privetec.ZenneRel.V1.GetCheckinHistoryResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetValidatedTimeRequest), global::Privetec.ZenneRel.V1.GetValidatedTimeRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetValidatedTimeResponse), global::Privetec.ZenneRel.V1.GetValidatedTimeResponse.Parser, new[]{ "Status", "ValidatedUtc", "NtpDriftSeconds", "LvsDriftSeconds", "TimeMismatchAlert", "SourcesUsed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PerformScheduledCheckinRequest), global::Privetec.ZenneRel.V1.PerformScheduledCheckinRequest.Parser, new[]{ "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PerformScheduledCheckinResponse), global::Privetec.ZenneRel.V1.PerformScheduledCheckinResponse.Parser, new[]{ "Status", "StateAfter" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
