#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from access.proto</summary>
  public static class AccessReflection {

    #region Descriptor
    /// <summary>File descriptor for access.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field that the static constructor fills. Because the runtime finishes that
      // constructor before this getter body can run, readers always see the built descriptor. If
      // the constructor threw, every read raises TypeInitializationException instead of returning
      // null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor and never reassigned, so every caller of Descriptor
    /// shares the same FileDescriptor object.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain, and the runtime serializes it across threads, so
    /// concurrent first reads of Descriptor cannot build two descriptors. Any exception here,
    /// whether from base64 decoding or from descriptor building, leaves the whole class unusable
    /// for the rest of the process.
    /// </summary>
    static AccessReflection() {
      // The literal pieces are concatenated in order into one base64 text, and are split across
      // lines only to keep each line short. Editing, reordering or dropping a piece changes the
      // decoded bytes. Convert.FromBase64String throws FormatException if the joined text is not
      // valid base64, for example if its length stops being a multiple of four. The resulting
      // bytes are a serialized FileDescriptorProto that the library parses in the next step.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxhY2Nlc3MucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaH2dvb2dsZS9w",
            "cm90b2J1Zi90aW1lc3RhbXAucHJvdG8aDGNvbW1vbi5wcm90byLRAQoWUHJv",
            "dmlzaW9uQWNjZXNzUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5",
            "cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhcKD3JlcXVlc3RfaXRlbV9pZBgC",
            "IAEoCRIPCgd1c2VyX2lkGAMgASgJEhMKC3Jlc291cmNlX2lkGAQgASgJEhgK",
            "EGR1cmF0aW9uX21pbnV0ZXMYBSABKAUSLAoIc3RhcnRfYXQYBiABKAsyGi5n",
            "b29nbGUucHJvdG9idWYuVGltZXN0YW1wIpUBChdQcm92aXNpb25BY2Nlc3NS",
            "ZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYx",
            "LlJwUGFtU3RhdHVzEhAKCGdyYW50X2lkGAIgASgJEjYKDGdyYW50X3N0YXR1",
            "cxgDIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuR3JhbnRTdGF0dXMicAoT",
            "UmV2b2tlQWNjZXNzUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5",
            "cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhAKCGdyYW50X2lkGAIgASgJEhUK",
            "DXJldm9rZV9yZWFzb24YAyABKAkiSAoUUmV2b2tlQWNjZXNzUmVzcG9uc2US",
            "MAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0",
            "YXR1cyJOChpSZXZva2VFeHBpcmVkR3JhbnRzUmVxdWVzdBIwCgVhY3RvchgB",
            "IAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0In4KG1Jl",
            "dm9rZUV4cGlyZWRHcmFudHNSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEhYKDmdyYW50c19yZXZv",
            "a2VkGAIgASgFEhUKDWdyYW50c19mYWlsZWQYAyABKAUiVQoPR2V0R3JhbnRS",
            "ZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5B",
            "Y3RvckNvbnRleHQSEAoIZ3JhbnRfaWQYAiABKAkiwwMKDEdyYW50U3VtbWFy",
            "eRIQCghncmFudF9pZBgBIAEoCRIXCg9yZXF1ZXN0X2l0ZW1faWQYAiABKAkS",
            "DwoHdXNlcl9pZBgDIAEoCRIUCgx1c2VyX2Rpc3BsYXkYBCABKAkSEwoLcmVz",
            "b3VyY2VfaWQYBSABKAkSGAoQcmVzb3VyY2VfZGlzcGxheRgGIAEoCRIwCgZz",
            "dGF0dXMYByABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLkdyYW50U3RhdHVz",
            "Ei4KCmdyYW50ZWRfYXQYCCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEi4KCmV4cGlyZXNfYXQYCSABKAsyGi5nb29nbGUucHJvdG9idWYuVGlt",
            "ZXN0YW1wEi4KCnJldm9rZWRfYXQYCiABKAsyGi5nb29nbGUucHJvdG9idWYu",
            "VGltZXN0YW1wEhUKDXJldm9rZV9yZWFzb24YCyABKAkSHwoXcHJvdmlzaW9u",
            "aW5nX2FjdGlvbl9sb2cYDCABKAkSGgoScHJvdmlzaW9uX2F0dGVtcHRzGA0g",
            "ASgFEhwKFGxhc3RfcHJvdmlzaW9uX2Vycm9yGA4gASgJInYKEEdldEdyYW50",
            "UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5ScFBhbVN0YXR1cxIwCgVncmFudBgCIAEoCzIhLnJhdmVucGh5cmUucnBw",
            "YW0udjEuR3JhbnRTdW1tYXJ5ItQBChFMaXN0R3JhbnRzUmVxdWVzdBIwCgVh",
            "Y3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0",
            "Eg8KB3VzZXJfaWQYAiABKAkSEwoLcmVzb3VyY2VfaWQYAyABKAkSNwoNZmls",
            "dGVyX3N0YXR1cxgEIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuR3JhbnRT",
            "dGF0dXMSLgoEcGFnZRgFIAEoCzIgLnJhdmVucGh5cmUucnBwYW0udjEuUGFn",
            "ZVJlcXVlc3QiqgEKEkxpc3RHcmFudHNSZXNwb25zZRIwCgZzdGF0dXMYASAB",
            "KA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEjEKBmdyYW50",
            "cxgCIAMoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuR3JhbnRTdW1tYXJ5Ei8K",
            "BHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXNwb25z",
            "ZSKnAQoWSW5pdGlhdGVTZXNzaW9uUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIh",
            "LnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhAKCGdyYW50X2lk",
            "GAIgASgJEjYKDHNlc3Npb25fdHlwZRgDIAEoDjIgLnJhdmVucGh5cmUucnBw",
            "YW0udjEuU2Vzc2lvblR5cGUSEQoJY2xpZW50X2lwGAQgASgJIl8KF0luaXRp",
            "YXRlU2Vzc2lvblJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5",
            "cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSEgoKc2Vzc2lvbl9pZBgCIAEoCSJ7",
            "ChdUZXJtaW5hdGVTZXNzaW9uUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJh",
            "dmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhIKCnNlc3Npb25faWQY",
            "AiABKAkSGgoSdGVybWluYXRpb25fcmVhc29uGAMgASgJIkwKGFRlcm1pbmF0",
            "ZVNlc3Npb25SZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzIukBChRBY3RpdmVTZXNzaW9uU3VtbWFy",
            "eRISCgpzZXNzaW9uX2lkGAEgASgJEhAKCGdyYW50X2lkGAIgASgJEhQKDHVz",
            "ZXJfZGlzcGxheRgDIAEoCRIYChByZXNvdXJjZV9kaXNwbGF5GAQgASgJEjYK",
            "DHNlc3Npb25fdHlwZRgFIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuU2Vz",
            "c2lvblR5cGUSEQoJY2xpZW50X2lwGAYgASgJEjAKDGNvbm5lY3RlZF9hdBgH",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAifQoZTGlzdEFjdGl2",
            "ZVNlc3Npb25zUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0Ei4KBHBhZ2UYAiABKAsyIC5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlBhZ2VSZXF1ZXN0IrwBChpMaXN0QWN0aXZlU2Vzc2lv",
            "bnNSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLlJwUGFtU3RhdHVzEjsKCHNlc3Npb25zGAIgAygLMikucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5BY3RpdmVTZXNzaW9uU3VtbWFyeRIvCgRwYWdlGAMgASgL",
            "MiEucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVzcG9uc2Uq8AEKC0dyYW50",
            "U3RhdHVzEhwKGEdSQU5UX1NUQVRVU19VTlNQRUNJRklFRBAAEhgKFEdSQU5U",
            "X1NUQVRVU19QRU5ESU5HEAESFwoTR1JBTlRfU1RBVFVTX0FDVElWRRACEhkK",
            "FUdSQU5UX1NUQVRVU19SRVZPS0lORxADEhgKFEdSQU5UX1NUQVRVU19SRVZP",
            "S0VEEAQSGAoUR1JBTlRfU1RBVFVTX0VYUElSRUQQBRIhCh1HUkFOVF9TVEFU",
            "VVNfUFJPVklTSU9OX0ZBSUxFRBAGEh4KGkdSQU5UX1NUQVRVU19SRVZPS0Vf",
            "RkFJTEVEEAcqqQEKC1Nlc3Npb25UeXBlEhwKGFNFU1NJT05fVFlQRV9VTlNQ",
            "RUNJRklFRBAAEhQKEFNFU1NJT05fVFlQRV9TU0gQARIUChBTRVNTSU9OX1RZ",
            "UEVfUkRQEAISGQoVU0VTU0lPTl9UWVBFX0RBVEFCQVNFEAMSHwobU0VTU0lP",
            "Tl9UWVBFX0xPQ0FMX0VORFBPSU5UEAQSFAoQU0VTU0lPTl9UWVBFX0FQSRAF",
            "MuoGCg1BY2Nlc3NTZXJ2aWNlEmwKD1Byb3Zpc2lvbkFjY2VzcxIrLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUHJvdmlzaW9uQWNjZXNzUmVxdWVzdBosLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUHJvdmlzaW9uQWNjZXNzUmVzcG9uc2USYwoMUmV2",
            "b2tlQWNjZXNzEigucmF2ZW5waHlyZS5ycHBhbS52MS5SZXZva2VBY2Nlc3NS",
            "ZXF1ZXN0GikucmF2ZW5waHlyZS5ycHBhbS52MS5SZXZva2VBY2Nlc3NSZXNw",
            "b25zZRJ4ChNSZXZva2VFeHBpcmVkR3JhbnRzEi8ucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5SZXZva2VFeHBpcmVkR3JhbnRzUmVxdWVzdBowLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuUmV2b2tlRXhwaXJlZEdyYW50c1Jlc3BvbnNlElcKCEdldEdy",
            "YW50EiQucmF2ZW5waHlyZS5ycHBhbS52MS5HZXRHcmFudFJlcXVlc3QaJS5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkdldEdyYW50UmVzcG9uc2USXQoKTGlzdEdy",
            "YW50cxImLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdEdyYW50c1JlcXVlc3Qa",
            "Jy5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RHcmFudHNSZXNwb25zZRJsCg9J",
            "bml0aWF0ZVNlc3Npb24SKy5yYXZlbnBoeXJlLnJwcGFtLnYxLkluaXRpYXRl",
            "U2Vzc2lvblJlcXVlc3QaLC5yYXZlbnBoeXJlLnJwcGFtLnYxLkluaXRpYXRl",
            "U2Vzc2lvblJlc3BvbnNlEm8KEFRlcm1pbmF0ZVNlc3Npb24SLC5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlRlcm1pbmF0ZVNlc3Npb25SZXF1ZXN0Gi0ucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5UZXJtaW5hdGVTZXNzaW9uUmVzcG9uc2USdQoSTGlz",
            "dEFjdGl2ZVNlc3Npb25zEi4ucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0QWN0",
            "aXZlU2Vzc2lvbnNSZXF1ZXN0Gi8ucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0",
            "QWN0aXZlU2Vzc2lvbnNSZXNwb25zZUIWqgITUmF2ZW5waHlyZS5ScFBhbS5W",
            "MWIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.GrantStatus), typeof(global::Privetec.ZenneRel.V1.SessionType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ProvisionAccessRequest), global::Privetec.ZenneRel.V1.ProvisionAccessRequest.Parser, new[]{ "Actor", "RequestItemId", "UserId", "ResourceId", "DurationMinutes", "StartAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ProvisionAccessResponse), global::Privetec.ZenneRel.V1.ProvisionAccessResponse.Parser, new[]{ "Status", "GrantId", "GrantStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeAccessRequest), global::Privetec.ZenneRel.V1.RevokeAccessRequest.Parser, new[]{ "Actor", "GrantId", "RevokeReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeAccessResponse), global::Privetec.ZenneRel.V1.RevokeAccessResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeExpiredGrantsRequest), global::Privetec.ZenneRel.V1.RevokeExpiredGrantsRequest.Parser, new[]{ "Actor" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RevokeExpiredGrantsResponse), global::Privetec.ZenneRel.V1.RevokeExpiredGrantsResponse.Parser, new[]{ "Status", "GrantsRevoked", "GrantsFailed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetGrantRequest), global::Privetec.ZenneRel.V1.GetGrantRequest.Parser, new[]{ "Actor", "GrantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GrantSummary), global::Privetec.ZenneRel.V1.GrantSummary.Parser, new[]{ "GrantId", "RequestItemId", "UserId", "UserDisplay", "ResourceId", "ResourceDisplay", "Status", "GrantedAt", "ExpiresAt", "RevokedAt", "RevokeReason", "ProvisioningActionLog", "ProvisionAttempts", "LastProvisionError" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetGrantResponse), global::Privetec.ZenneRel.V1.GetGrantResponse.Parser, new[]{ "Status", "Grant" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListGrantsRequest), global::Privetec.ZenneRel.V1.ListGrantsRequest.Parser, new[]{ "Actor", "UserId", "ResourceId", "FilterStatus", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListGrantsResponse), global::Privetec.ZenneRel.V1.ListGrantsResponse.Parser, new[]{ "Status", "Grants", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InitiateSessionRequest), global::Privetec.ZenneRel.V1.InitiateSessionRequest.Parser, new[]{ "Actor", "GrantId", "SessionType", "ClientIp" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InitiateSessionResponse), global::Privetec.ZenneRel.V1.InitiateSessionResponse.Parser, new[]{ "Status", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TerminateSessionRequest), global::Privetec.ZenneRel.V1.TerminateSessionRequest.Parser, new[]{ "Actor", "SessionId", "TerminationReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TerminateSessionResponse), global::Privetec.ZenneRel.V1.TerminateSessionResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ActiveSessionSummary), global::Privetec.ZenneRel.V1.ActiveSessionSummary.Parser, new[]{ "SessionId", "GrantId", "UserDisplay", "ResourceDisplay", "SessionType", "ClientIp", "ConnectedAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListActiveSessionsRequest), global::Privetec.ZenneRel.V1.ListActiveSessionsRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListActiveSessionsResponse), global::Privetec.ZenneRel.V1.ListActiveSessionsResponse.Parser, new[]{ "Status", "Sessions", "Page" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
