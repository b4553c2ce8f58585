/*
 * Builds the Protocol Buffers reflection descriptor for a set of request, response and summary
 * messages and one enum, and exposes it through the static Descriptor property. The static
 * constructor decodes an embedded serialized descriptor and links it to the descriptors of the
 * Timestamp well-known type and of CommonReflection. It then binds each described message to its
 * C# class, parser and property names. The descriptor field is written once, during type
 * initialization, and is only read afterwards. Callers need no set-up order, because the runtime
 * runs the static constructor before Descriptor is first read.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Privetec.ZenneRel.V1 {

  public static partial class AuthReflection {

    #region Descriptor
    /// <summary>
    /// Code that needs field, type or enum metadata for these messages gets it from here. The first
    /// read triggers the static constructor, so the property returns the fully built descriptor. If
    /// that constructor threw, every later access raises TypeInitializationException, and the class
    /// stays unusable for the rest of the process.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the same instance on every call. No locking is needed, because the runtime runs
      // the static constructor to completion, exactly once, before any thread can observe the
      // field.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the static constructor and never replaced afterwards, so every reader
    /// shares one descriptor object.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain, before the first access to any static member of this
    /// class. Its two steps must stay in this order. First the text is decoded to bytes. Then those
    /// bytes go to FromGeneratedCode together with the dependency descriptors and the C# type
    /// bindings. FromGeneratedCode parses them, resolves references to other files' types, and
    /// attaches the bindings. Any mismatch between the bytes and the C# types listed below surfaces
    /// here as an exception.
    /// </summary>
    static AuthReflection() {
      // The serialized FileDescriptorProto is stored as Base64 text, split across many string
      // literals. string.Concat rejoins the literals in sequence before decoding, so every chunk
      // must stay intact and in its place. A stray or missing character makes FromBase64String
      // throw FormatException. An edit that still decodes yields different bytes, which may no
      // longer agree with the type bindings passed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgphdXRoLnByb3RvEhNyYXZlbnBoeXJlLnJwcGFtLnYxGh9nb29nbGUvcHJv",
            "dG9idWYvdGltZXN0YW1wLnByb3RvGgxjb21tb24ucHJvdG8idAoTQXV0aGVu",
            "dGljYXRlUmVxdWVzdBIRCgl0ZW5hbnRfaWQYASABKAkSEAoIdXNlcm5hbWUY",
            "AiABKAkSEAoIcGFzc3dvcmQYAyABKAkSEgoKaXBfYWRkcmVzcxgEIAEoCRIS",
            "Cgp1c2VyX2FnZW50GAUgASgJIqMBChRBdXRoZW50aWNhdGVSZXNwb25zZRIw",
            "CgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3Rh",
            "dHVzEhUKDXNlc3Npb25fdG9rZW4YAiABKAkSFgoOcHJlX2F1dGhfdG9rZW4Y",
            "AyABKAkSFAoMbWZhX3JlcXVpcmVkGAQgASgIEhQKDGVycm9yX2RldGFpbBgF",
            "IAEoCSJoChJDb21wbGV0ZU1mYVJlcXVlc3QSEQoJdGVuYW50X2lkGAEgASgJ",
            "EhYKDnByZV9hdXRoX3Rva2VuGAIgASgJEhAKCG1mYV9jb2RlGAMgASgJEhUK",
            "DW1mYV9tZXRob2RfaWQYBCABKAkidAoTQ29tcGxldGVNZmFSZXNwb25zZRIw",
            "CgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3Rh",
            "dHVzEhUKDXNlc3Npb25fdG9rZW4YAiABKAkSFAoMZXJyb3JfZGV0YWlsGAMg",
            "ASgJIkIKFlZhbGlkYXRlU2Vzc2lvblJlcXVlc3QSFQoNc2Vzc2lvbl90b2tl",
            "bhgBIAEoCRIRCgl0ZW5hbnRfaWQYAiABKAkiowEKF1ZhbGlkYXRlU2Vzc2lv",
            "blJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0u",
            "djEuUnBQYW1TdGF0dXMSDQoFdmFsaWQYAiABKAgSMAoFYWN0b3IYAyABKAsy",
            "IS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIVCg1yZXZva2Vf",
            "cmVhc29uGAQgASgJImwKFFJldm9rZVNlc3Npb25SZXF1ZXN0EjAKBWFjdG9y",
            "GAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSEgoK",
            "c2Vzc2lvbl9pZBgCIAEoCRIOCgZyZWFzb24YAyABKAkiSQoVUmV2b2tlU2Vz",
            "c2lvblJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBw",
            "YW0udjEuUnBQYW1TdGF0dXMicQocUmV2b2tlQWxsVXNlclNlc3Npb25zUmVx",
            "dWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0",
            "b3JDb250ZXh0Eg8KB3VzZXJfaWQYAiABKAkSDgoGcmVhc29uGAMgASgJImsK",
            "HVJldm9rZUFsbFVzZXJTZXNzaW9uc1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEo",
            "DjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSGAoQc2Vzc2lv",
            "bnNfcmV2b2tlZBgCIAEoBSKMAQoXTGlzdFVzZXJTZXNzaW9uc1JlcXVlc3QS",
            "MAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29u",
            "dGV4dBIPCgd1c2VyX2lkGAIgASgJEi4KBHBhZ2UYAyABKAsyIC5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlBhZ2VSZXF1ZXN0IqQCCg5TZXNzaW9uU3VtbWFyeRIS",
            "CgpzZXNzaW9uX2lkGAEgASgJEhIKCmlwX2FkZHJlc3MYAiABKAkSEgoKdXNl",
            "cl9hZ2VudBgDIAEoCRIVCg1tZmFfc2F0aXNmaWVkGAQgASgIEi0KCWlzc3Vl",
            "ZF9hdBgFIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASLgoKZXhw",
            "aXJlc19hdBgGIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASNAoQ",
            "bGFzdF9hY3Rpdml0eV9hdBgHIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1l",
            "c3RhbXASEgoKaXNfY3VycmVudBgIIAEoCBIWCg5yZXZva2VkX3JlYXNvbhgJ",
            "IAEoCSK0AQoYTGlzdFVzZXJTZXNzaW9uc1Jlc3BvbnNlEjAKBnN0YXR1cxgB",
            "IAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSNQoIc2Vz",
            "c2lvbnMYAiADKAsyIy5yYXZlbnBoeXJlLnJwcGFtLnYxLlNlc3Npb25TdW1t",
            "YXJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VS",
            "ZXNwb25zZSJ5ChVDaGFuZ2VQYXNzd29yZFJlcXVlc3QSMAoFYWN0b3IYASAB",
            "KAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIYChBjdXJy",
            "ZW50X3Bhc3N3b3JkGAIgASgJEhQKDG5ld19wYXNzd29yZBgDIAEoCSJKChZD",
            "aGFuZ2VQYXNzd29yZFJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMiXgoZRm9yY2VQYXNzd29yZFJl",
            "c2V0UmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0u",
            "djEuQWN0b3JDb250ZXh0Eg8KB3VzZXJfaWQYAiABKAkiTgoaRm9yY2VQYXNz",
            "d29yZFJlc2V0UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5ScFBhbVN0YXR1cyJZChRVbmxvY2tBY2NvdW50UmVxdWVz",
            "dBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JD",
            "b250ZXh0Eg8KB3VzZXJfaWQYAiABKAkiSQoVVW5sb2NrQWNjb3VudFJlc3Bv",
            "bnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQ",
            "YW1TdGF0dXMimAEKFUVucm9sTWZhTWV0aG9kUmVxdWVzdBIwCgVhY3RvchgB",
            "IAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EjcKC21l",
            "dGhvZF90eXBlGAIgASgOMiIucmF2ZW5waHlyZS5ycHBhbS52MS5NZmFNZXRo",
            "b2RUeXBlEhQKDGRpc3BsYXlfbmFtZRgDIAEoCSKeAQoWRW5yb2xNZmFNZXRo",
            "b2RSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLlJwUGFtU3RhdHVzEhEKCW1ldGhvZF9pZBgCIAEoCRIXCg90b3RwX3Nl",
            "Y3JldF9iMzIYAyABKAkSEAoIdG90cF91cmkYBCABKAkSFAoMZXJyb3JfZGV0",
            "YWlsGAUgASgJImsKFlZlcmlmeU1mYU1ldGhvZFJlcXVlc3QSMAoFYWN0b3IY",
            "ASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIRCglt",
            "ZXRob2RfaWQYAiABKAkSDAoEY29kZRgDIAEoCSJLChdWZXJpZnlNZmFNZXRo",
            "b2RSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLlJwUGFtU3RhdHVzIl0KFlJlbW92ZU1mYU1ldGhvZFJlcXVlc3QSMAoF",
            "YWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4",
            "dBIRCgltZXRob2RfaWQYAiABKAkiSwoXUmVtb3ZlTWZhTWV0aG9kUmVzcG9u",
            "c2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBh",
            "bVN0YXR1cyLrAQoQTWZhTWV0aG9kU3VtbWFyeRIRCgltZXRob2RfaWQYASAB",
            "KAkSNwoLbWV0aG9kX3R5cGUYAiABKA4yIi5yYXZlbnBoeXJlLnJwcGFtLnYx",
            "Lk1mYU1ldGhvZFR5cGUSFAoMZGlzcGxheV9uYW1lGAMgASgJEhIKCmlzX3By",
            "aW1hcnkYBCABKAgSMAoMbGFzdF91c2VkX2F0GAUgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBIvCgt2ZXJpZmllZF9hdBgGIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXAiWgoVTGlzdE1mYU1ldGhvZHNSZXF1ZXN0",
            "EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNv",
            "bnRleHQSDwoHdXNlcl9pZBgCIAEoCSKCAQoWTGlzdE1mYU1ldGhvZHNSZXNw",
            "b25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJw",
            "UGFtU3RhdHVzEjYKB21ldGhvZHMYAiADKAsyJS5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLk1mYU1ldGhvZFN1bW1hcnkqeAoNTWZhTWV0aG9kVHlwZRIfChtNRkFf",
            "TUVUSE9EX1RZUEVfVU5TUEVDSUZJRUQQABITCg9NRkFfTUVUSE9EX1RPVFAQ",
            "ARIUChBNRkFfTUVUSE9EX0ZJRE8yEAISGwoXTUZBX01FVEhPRF9CQUNLVVBf",
            "Q09ERVMQAzKXCwoLQXV0aFNlcnZpY2USYwoMQXV0aGVudGljYXRlEigucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5BdXRoZW50aWNhdGVSZXF1ZXN0GikucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5BdXRoZW50aWNhdGVSZXNwb25zZRJgCgtDb21wbGV0",
            "ZU1mYRInLnJhdmVucGh5cmUucnBwYW0udjEuQ29tcGxldGVNZmFSZXF1ZXN0",
            "GigucmF2ZW5waHlyZS5ycHBhbS52MS5Db21wbGV0ZU1mYVJlc3BvbnNlEmwK",
            "D1ZhbGlkYXRlU2Vzc2lvbhIrLnJhdmVucGh5cmUucnBwYW0udjEuVmFsaWRh",
            "dGVTZXNzaW9uUmVxdWVzdBosLnJhdmVucGh5cmUucnBwYW0udjEuVmFsaWRh",
            "dGVTZXNzaW9uUmVzcG9uc2USZgoNUmV2b2tlU2Vzc2lvbhIpLnJhdmVucGh5",
            "cmUucnBwYW0udjEuUmV2b2tlU2Vzc2lvblJlcXVlc3QaKi5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJldm9rZVNlc3Npb25SZXNwb25zZRJ+ChVSZXZva2VBbGxV",
            "c2VyU2Vzc2lvbnMSMS5yYXZlbnBoeXJlLnJwcGFtLnYxLlJldm9rZUFsbFVz",
            "ZXJTZXNzaW9uc1JlcXVlc3QaMi5yYXZlbnBoeXJlLnJwcGFtLnYxLlJldm9r",
            "ZUFsbFVzZXJTZXNzaW9uc1Jlc3BvbnNlEm8KEExpc3RVc2VyU2Vzc2lvbnMS",
            "LC5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RVc2VyU2Vzc2lvbnNSZXF1ZXN0",
            "Gi0ucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0VXNlclNlc3Npb25zUmVzcG9u",
            "c2USaQoOQ2hhbmdlUGFzc3dvcmQSKi5yYXZlbnBoeXJlLnJwcGFtLnYxLkNo",
            "YW5nZVBhc3N3b3JkUmVxdWVzdBorLnJhdmVucGh5cmUucnBwYW0udjEuQ2hh",
            "bmdlUGFzc3dvcmRSZXNwb25zZRJ1ChJGb3JjZVBhc3N3b3JkUmVzZXQSLi5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkZvcmNlUGFzc3dvcmRSZXNldFJlcXVlc3Qa",
            "Ly5yYXZlbnBoeXJlLnJwcGFtLnYxLkZvcmNlUGFzc3dvcmRSZXNldFJlc3Bv",
            "bnNlEmYKDVVubG9ja0FjY291bnQSKS5yYXZlbnBoeXJlLnJwcGFtLnYxLlVu",
            "bG9ja0FjY291bnRSZXF1ZXN0GioucmF2ZW5waHlyZS5ycHBhbS52MS5Vbmxv",
            "Y2tBY2NvdW50UmVzcG9uc2USaQoORW5yb2xNZmFNZXRob2QSKi5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLkVucm9sTWZhTWV0aG9kUmVxdWVzdBorLnJhdmVucGh5",
            "cmUucnBwYW0udjEuRW5yb2xNZmFNZXRob2RSZXNwb25zZRJsCg9WZXJpZnlN",
            "ZmFNZXRob2QSKy5yYXZlbnBoeXJlLnJwcGFtLnYxLlZlcmlmeU1mYU1ldGhv",
            "ZFJlcXVlc3QaLC5yYXZlbnBoeXJlLnJwcGFtLnYxLlZlcmlmeU1mYU1ldGhv",
            "ZFJlc3BvbnNlEmwKD1JlbW92ZU1mYU1ldGhvZBIrLnJhdmVucGh5cmUucnBw",
            "YW0udjEuUmVtb3ZlTWZhTWV0aG9kUmVxdWVzdBosLnJhdmVucGh5cmUucnBw",
            "YW0udjEuUmVtb3ZlTWZhTWV0aG9kUmVzcG9uc2USaQoOTGlzdE1mYU1ldGhv",
            "ZHMSKi5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RNZmFNZXRob2RzUmVxdWVz",
            "dBorLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdE1mYU1ldGhvZHNSZXNwb25z",
            "ZUIWqgITUmF2ZW5waHlyZS5ScFBhbS5WMWIGcHJvdG8z"));
      // The dependency array supplies the descriptors this file refers to. Reading their
      // Descriptor properties here also forces those classes to initialize first. The outer
      // GeneratedClrTypeInfo binds the file's one enum, MfaMethodType, passes null for extensions,
      // and then holds one entry per message. Entries are paired with the descriptor's messages by
      // position, so their order must match the order in the bytes. Each name array must follow
      // the field order and name a real property on the class. The four trailing nulls in each
      // entry mean that message has no oneofs, nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.MfaMethodType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AuthenticateRequest), global::Privetec.ZenneRel.V1.AuthenticateRequest.Parser, new[]{ "TenantId", "Username", "Password", "IpAddress", "UserAgent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.AuthenticateResponse), global::Privetec.ZenneRel.V1.AuthenticateResponse.Parser, new[]{ "Status", "SessionToken", "PreAuthToken", "MfaRequired", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CompleteMfaRequest), global::Privetec.ZenneRel.V1.CompleteMfaRequest.Parser, new[]{ "TenantId", "PreAuthToken", "MfaCode", "MfaMethodId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CompleteMfaResponse), global::Privetec.ZenneRel.V1.CompleteMfaResponse.Parser, new[]{ "Status", "SessionToken", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ValidateSessionRequest), global::Privetec.ZenneRel.V1.ValidateSessionRequest.Parser, new[]{ "SessionToken", "TenantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ValidateSessionResponse), global::Privetec.ZenneRel.V1.ValidateSessionResponse.Parser, new[]{ "Status", "Valid", "Actor", "RevokeReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeSessionRequest), global::Privetec.ZenneRel.V1.RevokeSessionRequest.Parser, new[]{ "Actor", "SessionId", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeSessionResponse), global::Privetec.ZenneRel.V1.RevokeSessionResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeAllUserSessionsRequest), global::Privetec.ZenneRel.V1.RevokeAllUserSessionsRequest.Parser, new[]{ "Actor", "UserId", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeAllUserSessionsResponse), global::Privetec.ZenneRel.V1.RevokeAllUserSessionsResponse.Parser, new[]{ "Status", "SessionsRevoked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListUserSessionsRequest), global::Privetec.ZenneRel.V1.ListUserSessionsRequest.Parser, new[]{ "Actor", "UserId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SessionSummary), global::Privetec.ZenneRel.V1.SessionSummary.Parser, new[]{ "SessionId", "IpAddress", "UserAgent", "MfaSatisfied", "IssuedAt", "ExpiresAt", "LastActivityAt", "IsCurrent", "RevokedReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListUserSessionsResponse), global::Privetec.ZenneRel.V1.ListUserSessionsResponse.Parser, new[]{ "Status", "Sessions", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ChangePasswordRequest), global::Privetec.ZenneRel.V1.ChangePasswordRequest.Parser, new[]{ "Actor", "CurrentPassword", "NewPassword" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ChangePasswordResponse), global::Privetec.ZenneRel.V1.ChangePasswordResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ForcePasswordResetRequest), global::Privetec.ZenneRel.V1.ForcePasswordResetRequest.Parser, new[]{ "Actor", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ForcePasswordResetResponse), global::Privetec.ZenneRel.V1.ForcePasswordResetResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UnlockAccountRequest), global::Privetec.ZenneRel.V1.UnlockAccountRequest.Parser, new[]{ "Actor", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UnlockAccountResponse), global::Privetec.ZenneRel.V1.UnlockAccountResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.EnrolMfaMethodRequest), global::Privetec.ZenneRel.V1.EnrolMfaMethodRequest.Parser, new[]{ "Actor", "MethodType", "DisplayName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.EnrolMfaMethodResponse), global::Privetec.ZenneRel.V1.EnrolMfaMethodResponse.Parser, new[]{ "Status", "MethodId", "TotpSecretB32", "TotpUri", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VerifyMfaMethodRequest), global::Privetec.ZenneRel.V1.VerifyMfaMethodRequest.Parser, new[]{ "Actor", "MethodId", "Code" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VerifyMfaMethodResponse), global::Privetec.ZenneRel.V1.VerifyMfaMethodResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RemoveMfaMethodRequest), global::Privetec.ZenneRel.V1.RemoveMfaMethodRequest.Parser, new[]{ "Actor", "MethodId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RemoveMfaMethodResponse), global::Privetec.ZenneRel.V1.RemoveMfaMethodResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.MfaMethodSummary), global::Privetec.ZenneRel.V1.MfaMethodSummary.Parser, new[]{ "MethodId", "MethodType", "DisplayName", "IsPrimary", "LastUsedAt", "VerifiedAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListMfaMethodsRequest), global::Privetec.ZenneRel.V1.ListMfaMethodsRequest.Parser, new[]{ "Actor", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListMfaMethodsResponse), global::Privetec.ZenneRel.V1.ListMfaMethodsResponse.Parser, new[]{ "Status", "Methods" }, null, null, null, null)
          }));
    }
    #endregion

  }
}
