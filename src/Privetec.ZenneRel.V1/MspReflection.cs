#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  public static partial class MspReflection {

    #region Descriptor
    /// <summary>
    /// The entry point that message classes and reflection-based tools such as JSON formatting use
    /// to look up field and message metadata for this schema. Callers get the same descriptor
    /// instance on every read, because the backing field is set once in the static constructor and
    /// not written anywhere else in this class.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // The CLR runs the static constructor before this getter first executes, so the field is
      // already filled here. If that constructor threw, this getter is never reached: every access
      // fails with a TypeInitializationException.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor, which the CLR runs once per application domain, so
    /// no locking is needed around reads. Keep it private so no code outside the static constructor
    /// can replace the descriptor after the message classes have bound to it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// All work happens in this type initializer, so the descriptor is built lazily on first touch
    /// of MspReflection rather than at program start. A failure here is permanent for the process.
    /// Malformed base64, bytes that do not parse as a descriptor, or a dependency mismatch all make
    /// the type unusable for its lifetime, so any change to the embedded data or the tables below
    /// must be tested by touching Descriptor once.
    /// </summary>
    static MspReflection() {
      // The serialized descriptor is kept as base64 text split across many literals so each source
      // line stays short. string.Concat rejoins them into one string before decoding. The joined
      // text must stay valid base64 (length a multiple of four, padding only at the end), or
      // Convert.FromBase64String throws a FormatException inside the static constructor. Editing a
      // single chunk by hand corrupts the whole descriptor, so the text should be replaced only as
      // a whole.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgltc3AucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaH2dvb2dsZS9wcm90",
            "b2J1Zi90aW1lc3RhbXAucHJvdG8aDGNvbW1vbi5wcm90byLJAQoTQ3JlYXRl",
            "VGVuYW50UmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBw",
            "YW0udjEuQWN0b3JDb250ZXh0EhIKCnNob3J0X2NvZGUYAiABKAkSFAoMZGlz",
            "cGxheV9uYW1lGAMgASgJEhUKDWNvbnRhY3RfZW1haWwYBCABKAkSFAoMZGJf",
            "c2VydmVyX2lkGAUgASgJEg8KB2RiX3R5cGUYBiABKAkSGAoQbGljZW5zZV90",
            "b2tlbl9pZBgHIAEoCSL5AQoNVGVuYW50U3VtbWFyeRIRCgl0ZW5hbnRfaWQY",
            "ASABKAkSEgoKc2hvcnRfY29kZRgCIAEoCRIUCgxkaXNwbGF5X25hbWUYAyAB",
            "KAkSFQoNY29udGFjdF9lbWFpbBgEIAEoCRIOCgZzdGF0dXMYBSABKAkSGAoQ",
            "bGljZW5zZV90b2tlbl9pZBgGIAEoCRI2CgxsaWNlbnNlX3RpZXIYByABKA4y",
            "IC5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpY2Vuc2VUaWVyEjIKDnByb3Zpc2lv",
            "bmVkX2F0GAggASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcCJ8ChRD",
            "cmVhdGVUZW5hbnRSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEjIKBnRlbmFudBgCIAEoCzIiLnJh",
            "dmVucGh5cmUucnBwYW0udjEuVGVuYW50U3VtbWFyeSJXChBHZXRUZW5hbnRS",
            "ZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5B",
            "Y3RvckNvbnRleHQSEQoJdGVuYW50X2lkGAIgASgJInkKEUdldFRlbmFudFJl",
            "c3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEu",
            "UnBQYW1TdGF0dXMSMgoGdGVuYW50GAIgASgLMiIucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5UZW5hbnRTdW1tYXJ5Io0BChJMaXN0VGVuYW50c1JlcXVlc3QSMAoF",
            "YWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4",
            "dBIVCg1maWx0ZXJfc3RhdHVzGAIgASgJEi4KBHBhZ2UYAyABKAsyIC5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXF1ZXN0Iq0BChNMaXN0VGVuYW50c1Jl",
            "c3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEu",
            "UnBQYW1TdGF0dXMSMwoHdGVuYW50cxgCIAMoCzIiLnJhdmVucGh5cmUucnBw",
            "YW0udjEuVGVuYW50U3VtbWFyeRIvCgRwYWdlGAMgASgLMiEucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5QYWdlUmVzcG9uc2UiawoUU3VzcGVuZFRlbmFudFJlcXVl",
            "c3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9y",
            "Q29udGV4dBIRCgl0ZW5hbnRfaWQYAiABKAkSDgoGcmVhc29uGAMgASgJIkkK",
            "FVN1c3BlbmRUZW5hbnRSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIl4KF1JlYWN0aXZhdGVUZW5h",
            "bnRSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5BY3RvckNvbnRleHQSEQoJdGVuYW50X2lkGAIgASgJIkwKGFJlYWN0aXZh",
            "dGVUZW5hbnRSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzIl4KF0luaXRpYXRlRGVsZXRpb25SZXF1",
            "ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3Rv",
            "ckNvbnRleHQSEQoJdGVuYW50X2lkGAIgASgJIoYBChhJbml0aWF0ZURlbGV0",
            "aW9uUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5ScFBhbVN0YXR1cxI4ChRkZWxldGlvbl9leGVjdXRlc19hdBgCIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAiXAoVQ2FuY2VsRGVsZXRp",
            "b25SZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5BY3RvckNvbnRleHQSEQoJdGVuYW50X2lkGAIgASgJIkoKFkNhbmNlbERl",
            "bGV0aW9uUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5ScFBhbVN0YXR1cyJ1ChRBc3NpZ25MaWNlbnNlUmVxdWVzdBIw",
            "CgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250",
            "ZXh0EhEKCXRlbmFudF9pZBgCIAEoCRIYChBsaWNlbnNlX3Rva2VuX2lkGAMg",
            "ASgJIkkKFUFzc2lnbkxpY2Vuc2VSZXNwb25zZRIwCgZzdGF0dXMYASABKA4y",
            "IC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIrgBChdSZWdpc3Rl",
            "ckRiU2VydmVyUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0EhQKDGRpc3BsYXlfbmFtZRgCIAEoCRIU",
            "CgxyZWdpb25fbGFiZWwYAyABKAkSDwoHZGJfdHlwZRgEIAEoCRIZChFjb25u",
            "ZWN0aW9uX3N0cmluZxgFIAEoCRITCgttYXhfdGVuYW50cxgGIAEoBSKuAQoP",
            "RGJTZXJ2ZXJTdW1tYXJ5EhQKDGRiX3NlcnZlcl9pZBgBIAEoCRIUCgxkaXNw",
            "bGF5X25hbWUYAiABKAkSFAoMcmVnaW9uX2xhYmVsGAMgASgJEg8KB2RiX3R5",
            "cGUYBCABKAkSHAoUY3VycmVudF90ZW5hbnRfY291bnQYBSABKAUSEwoLbWF4",
            "X3RlbmFudHMYBiABKAUSFQoNaGVhbHRoX3N0YXR1cxgHIAEoCSKCAQoYUmVn",
            "aXN0ZXJEYlNlcnZlclJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSNAoGc2VydmVyGAIgASgLMiQu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5EYlNlcnZlclN1bW1hcnkieAoUTGlzdERi",
            "U2VydmVyc1JlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLkFjdG9yQ29udGV4dBIuCgRwYWdlGAIgASgLMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5QYWdlUmVxdWVzdCKxAQoVTGlzdERiU2VydmVyc1Jlc3Bv",
            "bnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQ",
            "YW1TdGF0dXMSNQoHc2VydmVycxgCIAMoCzIkLnJhdmVucGh5cmUucnBwYW0u",
            "djEuRGJTZXJ2ZXJTdW1tYXJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlBhZ2VSZXNwb25zZSJ6ChZNaWdyYXRlVGVuYW50RGJSZXF1",
            "ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3Rv",
            "ckNvbnRleHQSEQoJdGVuYW50X2lkGAIgASgJEhsKE3RhcmdldF9kYl9zZXJ2",
            "ZXJfaWQYAyABKAkiSwoXTWlncmF0ZVRlbmFudERiUmVzcG9uc2USMAoGc3Rh",
            "dHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cyKQ",
            "AQoVR2V0TXNwQXVkaXRMb2dSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFQoNZmlsdGVyX2FjdGlv",
            "bhgCIAEoCRIuCgRwYWdlGAMgASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5Q",
            "YWdlUmVxdWVzdCK2AQoNTXNwQXVkaXRFbnRyeRIQCghlbnRyeV9pZBgBIAEo",
            "CRIVCg1hY3Rvcl9kaXNwbGF5GAIgASgJEg4KBmFjdGlvbhgDIAEoCRITCgt0",
            "YXJnZXRfdHlwZRgEIAEoCRIWCg50YXJnZXRfZGlzcGxheRgFIAEoCRIOCgZy",
            "ZXN1bHQYBiABKAkSLwoLb2NjdXJyZWRfYXQYByABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wIrABChZHZXRNc3BBdWRpdExvZ1Jlc3BvbnNlEjAK",
            "BnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0",
            "dXMSMwoHZW50cmllcxgCIAMoCzIiLnJhdmVucGh5cmUucnBwYW0udjEuTXNw",
            "QXVkaXRFbnRyeRIvCgRwYWdlGAMgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5QYWdlUmVzcG9uc2Uy/gkKCk1TUFNlcnZpY2USYwoMQ3JlYXRlVGVuYW50",
            "EigucmF2ZW5waHlyZS5ycHBhbS52MS5DcmVhdGVUZW5hbnRSZXF1ZXN0Giku",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5DcmVhdGVUZW5hbnRSZXNwb25zZRJaCglH",
            "ZXRUZW5hbnQSJS5yYXZlbnBoeXJlLnJwcGFtLnYxLkdldFRlbmFudFJlcXVl",
            "c3QaJi5yYXZlbnBoeXJlLnJwcGFtLnYxLkdldFRlbmFudFJlc3BvbnNlEmAK",
            "C0xpc3RUZW5hbnRzEicucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0VGVuYW50",
            "c1JlcXVlc3QaKC5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RUZW5hbnRzUmVz",
            "cG9uc2USZgoNU3VzcGVuZFRlbmFudBIpLnJhdmVucGh5cmUucnBwYW0udjEu",
            "U3VzcGVuZFRlbmFudFJlcXVlc3QaKi5yYXZlbnBoeXJlLnJwcGFtLnYxLlN1",
            "c3BlbmRUZW5hbnRSZXNwb25zZRJvChBSZWFjdGl2YXRlVGVuYW50EiwucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5SZWFjdGl2YXRlVGVuYW50UmVxdWVzdBotLnJh",
            "dmVucGh5cmUucnBwYW0udjEuUmVhY3RpdmF0ZVRlbmFudFJlc3BvbnNlEm8K",
            "EEluaXRpYXRlRGVsZXRpb24SLC5yYXZlbnBoeXJlLnJwcGFtLnYxLkluaXRp",
            "YXRlRGVsZXRpb25SZXF1ZXN0Gi0ucmF2ZW5waHlyZS5ycHBhbS52MS5Jbml0",
            "aWF0ZURlbGV0aW9uUmVzcG9uc2USaQoOQ2FuY2VsRGVsZXRpb24SKi5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLkNhbmNlbERlbGV0aW9uUmVxdWVzdBorLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuQ2FuY2VsRGVsZXRpb25SZXNwb25zZRJmCg1Bc3Np",
            "Z25MaWNlbnNlEikucmF2ZW5waHlyZS5ycHBhbS52MS5Bc3NpZ25MaWNlbnNl",
            "UmVxdWVzdBoqLnJhdmVucGh5cmUucnBwYW0udjEuQXNzaWduTGljZW5zZVJl",
            "c3BvbnNlEm8KEFJlZ2lzdGVyRGJTZXJ2ZXISLC5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLlJlZ2lzdGVyRGJTZXJ2ZXJSZXF1ZXN0Gi0ucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5SZWdpc3RlckRiU2VydmVyUmVzcG9uc2USZgoNTGlzdERiU2VydmVy",
            "cxIpLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdERiU2VydmVyc1JlcXVlc3Qa",
            "Ki5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3REYlNlcnZlcnNSZXNwb25zZRJs",
            "Cg9NaWdyYXRlVGVuYW50RGISKy5yYXZlbnBoeXJlLnJwcGFtLnYxLk1pZ3Jh",
            "dGVUZW5hbnREYlJlcXVlc3QaLC5yYXZlbnBoeXJlLnJwcGFtLnYxLk1pZ3Jh",
            "dGVUZW5hbnREYlJlc3BvbnNlEmkKDkdldE1zcEF1ZGl0TG9nEioucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5HZXRNc3BBdWRpdExvZ1JlcXVlc3QaKy5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLkdldE1zcEF1ZGl0TG9nUmVzcG9uc2VCFqoCE1JhdmVu",
            "cGh5cmUuUnBQYW0uVjFiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves the schema's imports against the
      // dependency array. That array must list the descriptors the bytes import, in the same
      // order, or building the descriptor fails. The outer GeneratedClrTypeInfo passes null for
      // file-level enums and extensions. Its inner entries are matched to the message types in the
      // bytes by position, so their order must follow the declaration order exactly. Each entry's
      // property-name array is likewise matched to fields by index; for example, "Actor" binds to
      // the first field of CreateTenantRequest and "LicenseTokenId" to the seventh. The four
      // trailing nulls on each entry mean that message has no oneofs, nested enums, extensions or
      // nested messages. Adding a message or field therefore means adding a matching entry or name
      // at the same position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateTenantRequest), global::Privetec.ZenneRel.V1.CreateTenantRequest.Parser, new[]{ "Actor", "ShortCode", "DisplayName", "ContactEmail", "DbServerId", "DbType", "LicenseTokenId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TenantSummary), global::Privetec.ZenneRel.V1.TenantSummary.Parser, new[]{ "TenantId", "ShortCode", "DisplayName", "ContactEmail", "Status", "LicenseTokenId", "LicenseTier", "ProvisionedAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateTenantResponse), global::Privetec.ZenneRel.V1.CreateTenantResponse.Parser, new[]{ "Status", "Tenant" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetTenantRequest), global::Privetec.ZenneRel.V1.GetTenantRequest.Parser, new[]{ "Actor", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetTenantResponse), global::Privetec.ZenneRel.V1.GetTenantResponse.Parser, new[]{ "Status", "Tenant" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListTenantsRequest), global::Privetec.ZenneRel.V1.ListTenantsRequest.Parser, new[]{ "Actor", "FilterStatus", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListTenantsResponse), global::Privetec.ZenneRel.V1.ListTenantsResponse.Parser, new[]{ "Status", "Tenants", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SuspendTenantRequest), global::Privetec.ZenneRel.V1.SuspendTenantRequest.Parser, new[]{ "Actor", "TenantId", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SuspendTenantResponse), global::Privetec.ZenneRel.V1.SuspendTenantResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ReactivateTenantRequest), global::Privetec.ZenneRel.V1.ReactivateTenantRequest.Parser, new[]{ "Actor", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ReactivateTenantResponse), global::Privetec.ZenneRel.V1.ReactivateTenantResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InitiateDeletionRequest), global::Privetec.ZenneRel.V1.InitiateDeletionRequest.Parser, new[]{ "Actor", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InitiateDeletionResponse), global::Privetec.ZenneRel.V1.InitiateDeletionResponse.Parser, new[]{ "Status", "DeletionExecutesAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CancelDeletionRequest), global::Privetec.ZenneRel.V1.CancelDeletionRequest.Parser, new[]{ "Actor", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CancelDeletionResponse), global::Privetec.ZenneRel.V1.CancelDeletionResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AssignLicenseRequest), global::Privetec.ZenneRel.V1.AssignLicenseRequest.Parser, new[]{ "Actor", "TenantId", "LicenseTokenId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AssignLicenseResponse), global::Privetec.ZenneRel.V1.AssignLicenseResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RegisterDbServerRequest), global::Privetec.ZenneRel.V1.RegisterDbServerRequest.Parser, new[]{ "Actor", "DisplayName", "RegionLabel", "DbType", "ConnectionString", "MaxTenants" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DbServerSummary), global::Privetec.ZenneRel.V1.DbServerSummary.Parser, new[]{ "DbServerId", "DisplayName", "RegionLabel", "DbType", "CurrentTenantCount", "MaxTenants", "HealthStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RegisterDbServerResponse), global::Privetec.ZenneRel.V1.RegisterDbServerResponse.Parser, new[]{ "Status", "Server" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListDbServersRequest), global::Privetec.ZenneRel.V1.ListDbServersRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListDbServersResponse), global::Privetec.ZenneRel.V1.ListDbServersResponse.Parser, new[]{ "Status", "Servers", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.MigrateTenantDbRequest), global::Privetec.ZenneRel.V1.MigrateTenantDbRequest.Parser, new[]{ "Actor", "TenantId", "TargetDbServerId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.MigrateTenantDbResponse), global::Privetec.ZenneRel.V1.MigrateTenantDbResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetMspAuditLogRequest), global::Privetec.ZenneRel.V1.GetMspAuditLogRequest.Parser, new[]{ "Actor", "FilterAction", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.MspAuditEntry), global::Privetec.ZenneRel.V1.MspAuditEntry.Parser, new[]{ "EntryId", "ActorDisplay", "Action", "TargetType", "TargetDisplay", "Result", "OccurredAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetMspAuditLogResponse), global::Privetec.ZenneRel.V1.GetMspAuditLogResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
