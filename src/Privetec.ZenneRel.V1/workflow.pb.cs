#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from workflow.proto</summary>
  public static class WorkflowReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never reassigned
    /// afterwards. It is only null if construction failed, and in that case the type is already
    /// unusable.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Gives other code the single shared descriptor for workflow.proto. Message types and services
    /// look up their field, enum and method metadata through it.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Any first access to this getter runs the static constructor before the return. A caller
      // therefore never sees the field before it is assigned, even when several threads race on
      // the first access.
      get { return descriptor; }
    }

    /// <summary>
    /// The runtime runs this once per application domain and blocks other threads until it
    /// finishes. If any step throws, such as bad Base64, a dependency descriptor that fails, or a
    /// descriptor that does not match the types listed below, the exception surfaces as a
    /// TypeInitializationException. Every later access to this class then fails the same way.
    /// </summary>
    static WorkflowReflection() {
      // The chunks are joined in order into one Base64 string and decoded to the serialized
      // descriptor bytes. Splitting the data into short literals does not change the bytes.
      // Changing, dropping or reordering any chunk either makes the decode throw FormatException
      // or yields bytes that no longer match the C# types registered below. Treat the whole block
      // as a unit that is replaced, not edited.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg53b3JrZmxvdy5wcm90bxITcmF2ZW5waHlyZS5ycHBhbS52MRofZ29vZ2xl",
            "L3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90bxoMY29tbW9uLnByb3RvIkEKEFJl",
            "cXVlc3RJdGVtSW5wdXQSEwoLcmVzb3VyY2VfaWQYASABKAkSGAoQZHVyYXRp",
            "b25fbWludXRlcxgCIAEoBSLmAQoUU3VibWl0UmVxdWVzdFJlcXVlc3QSMAoF",
            "YWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4",
            "dBI0CgVpdGVtcxgCIAMoCzIlLnJhdmVucGh5cmUucnBwYW0udjEuUmVxdWVz",
            "dEl0ZW1JbnB1dBIVCg1qdXN0aWZpY2F0aW9uGAMgASgJEhcKD2l0c21fdGlj",
            "a2V0X3JlZhgEIAEoCRI2ChJyZXF1ZXN0ZWRfc3RhcnRfYXQYBSABKAsyGi5n",
            "b29nbGUucHJvdG9idWYuVGltZXN0YW1wIrEBChVTdWJtaXRSZXF1ZXN0UmVz",
            "cG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5S",
            "cFBhbVN0YXR1cxISCgpyZXF1ZXN0X2lkGAIgASgJEhYKDnJlcXVlc3RfbnVt",
            "YmVyGAMgASgJEjoKDnJlcXVlc3Rfc3RhdHVzGAQgASgOMiIucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5SZXF1ZXN0U3RhdHVzIlkKEUdldFJlcXVlc3RSZXF1ZXN0",
            "EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNv",
            "bnRleHQSEgoKcmVxdWVzdF9pZBgCIAEoCSLPAQoSUmVxdWVzdEl0ZW1TdW1t",
            "YXJ5Eg8KB2l0ZW1faWQYASABKAkSEwoLcmVzb3VyY2VfaWQYAiABKAkSGAoQ",
            "cmVzb3VyY2VfZGlzcGxheRgDIAEoCRI2CgZzdGF0dXMYBCABKA4yJi5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLlJlcXVlc3RJdGVtU3RhdHVzEhgKEGR1cmF0aW9u",
            "X21pbnV0ZXMYBSABKAUSEAoIZ3JhbnRfaWQYBiABKAkSFQoNZGVuaWFsX3Jl",
            "YXNvbhgHIAEoCSLTAgoOUmVxdWVzdFN1bW1hcnkSEgoKcmVxdWVzdF9pZBgB",
            "IAEoCRIWCg5yZXF1ZXN0X251bWJlchgCIAEoCRIUCgxyZXF1ZXN0b3JfaWQY",
            "AyABKAkSGQoRcmVxdWVzdG9yX2Rpc3BsYXkYBCABKAkSMgoGc3RhdHVzGAUg",
            "ASgOMiIucmF2ZW5waHlyZS5ycHBhbS52MS5SZXF1ZXN0U3RhdHVzEhUKDWp1",
            "c3RpZmljYXRpb24YBiABKAkSNgoFaXRlbXMYByADKAsyJy5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJlcXVlc3RJdGVtU3VtbWFyeRIwCgxzdWJtaXR0ZWRfYXQY",
            "CCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEi8KC2RlY2lzaW9u",
            "X2F0GAkgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcCJ8ChJHZXRS",
            "ZXF1ZXN0UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5ScFBhbVN0YXR1cxI0CgdyZXF1ZXN0GAIgASgLMiMucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5SZXF1ZXN0U3VtbWFyeSLIAQoTTGlzdFJlcXVlc3Rz",
            "UmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEu",
            "QWN0b3JDb250ZXh0EjkKDWZpbHRlcl9zdGF0dXMYAiABKA4yIi5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlJlcXVlc3RTdGF0dXMSFAoMcmVxdWVzdG9yX2lkGAMg",
            "ASgJEi4KBHBhZ2UYBCABKAsyIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VS",
            "ZXF1ZXN0IrABChRMaXN0UmVxdWVzdHNSZXNwb25zZRIwCgZzdGF0dXMYASAB",
            "KA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEjUKCHJlcXVl",
            "c3RzGAIgAygLMiMucmF2ZW5waHlyZS5ycHBhbS52MS5SZXF1ZXN0U3VtbWFy",
            "eRIvCgRwYWdlGAMgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVz",
            "cG9uc2UiXAoUQ2FuY2VsUmVxdWVzdFJlcXVlc3QSMAoFYWN0b3IYASABKAsy",
            "IS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBISCgpyZXF1ZXN0",
            "X2lkGAIgASgJIkkKFUNhbmNlbFJlcXVlc3RSZXNwb25zZRIwCgZzdGF0dXMY",
            "ASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIqsBChVB",
            "cHByb3ZlUmVxdWVzdFJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBISCgpyZXF1ZXN0X2lkGAIgASgJ",
            "EhcKD3JlcXVlc3RfaXRlbV9pZBgDIAEoCRIQCghjb21tZW50cxgEIAEoCRIh",
            "ChlkdXJhdGlvbl9vdmVycmlkZV9taW51dGVzGAUgASgFIkoKFkFwcHJvdmVS",
            "ZXF1ZXN0UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5ScFBhbVN0YXR1cyKKAQoSRGVueVJlcXVlc3RSZXF1ZXN0EjAK",
            "BWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRl",
            "eHQSEgoKcmVxdWVzdF9pZBgCIAEoCRIXCg9yZXF1ZXN0X2l0ZW1faWQYAyAB",
            "KAkSFQoNZGVuaWFsX3JlYXNvbhgEIAEoCSJHChNEZW55UmVxdWVzdFJlc3Bv",
            "bnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQ",
            "YW1TdGF0dXMiewoXR2V0QXBwcm92YWxRdWV1ZVJlcXVlc3QSMAoFYWN0b3IY",
            "ASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIuCgRw",
            "YWdlGAIgASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVxdWVzdCK0",
            "AQoYR2V0QXBwcm92YWxRdWV1ZVJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIg",
            "LnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSNQoIcmVxdWVzdHMY",
            "AiADKAsyIy5yYXZlbnBoeXJlLnJwcGFtLnYxLlJlcXVlc3RTdW1tYXJ5Ei8K",
            "BHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXNwb25z",
            "ZSqRAgoNUmVxdWVzdFN0YXR1cxIeChpSRVFVRVNUX1NUQVRVU19VTlNQRUNJ",
            "RklFRBAAEhgKFFJFUVVFU1RfU1RBVFVTX0RSQUZUEAESHAoYUkVRVUVTVF9T",
            "VEFUVVNfU1VCTUlUVEVEEAISGgoWUkVRVUVTVF9TVEFUVVNfUEVORElORxAD",
            "EhsKF1JFUVVFU1RfU1RBVFVTX0FQUFJPVkVEEAQSGQoVUkVRVUVTVF9TVEFU",
            "VVNfREVOSUVEEAUSHAoYUkVRVUVTVF9TVEFUVVNfQ0FOQ0VMTEVEEAYSGgoW",
            "UkVRVUVTVF9TVEFUVVNfRVhQSVJFRBAHEhoKFlJFUVVFU1RfU1RBVFVTX1BB",
            "UlRJQUwQCCr+AQoRUmVxdWVzdEl0ZW1TdGF0dXMSIwofUkVRVUVTVF9JVEVN",
            "X1NUQVRVU19VTlNQRUNJRklFRBAAEh8KG1JFUVVFU1RfSVRFTV9TVEFUVVNf",
            "UEVORElORxABEiAKHFJFUVVFU1RfSVRFTV9TVEFUVVNfQVBQUk9WRUQQAhIe",
            "ChpSRVFVRVNUX0lURU1fU1RBVFVTX0RFTklFRBADEh8KG1JFUVVFU1RfSVRF",
            "TV9TVEFUVVNfR1JBTlRFRBAEEh8KG1JFUVVFU1RfSVRFTV9TVEFUVVNfUkVW",
            "T0tFRBAFEh8KG1JFUVVFU1RfSVRFTV9TVEFUVVNfRVhQSVJFRBAGMuMFCg9X",
            "b3JrZmxvd1NlcnZpY2USZgoNU3VibWl0UmVxdWVzdBIpLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuU3VibWl0UmVxdWVzdFJlcXVlc3QaKi5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlN1Ym1pdFJlcXVlc3RSZXNwb25zZRJdCgpHZXRSZXF1ZXN0EiYu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5HZXRSZXF1ZXN0UmVxdWVzdBonLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuR2V0UmVxdWVzdFJlc3BvbnNlEmMKDExpc3RSZXF1",
            "ZXN0cxIoLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdFJlcXVlc3RzUmVxdWVz",
            "dBopLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdFJlcXVlc3RzUmVzcG9uc2US",
            "ZgoNQ2FuY2VsUmVxdWVzdBIpLnJhdmVucGh5cmUucnBwYW0udjEuQ2FuY2Vs",
            "UmVxdWVzdFJlcXVlc3QaKi5yYXZlbnBoeXJlLnJwcGFtLnYxLkNhbmNlbFJl",
            "cXVlc3RSZXNwb25zZRJpCg5BcHByb3ZlUmVxdWVzdBIqLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQXBwcm92ZVJlcXVlc3RSZXF1ZXN0GisucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5BcHByb3ZlUmVxdWVzdFJlc3BvbnNlEmAKC0RlbnlSZXF1ZXN0",
            "EicucmF2ZW5waHlyZS5ycHBhbS52MS5EZW55UmVxdWVzdFJlcXVlc3QaKC5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkRlbnlSZXF1ZXN0UmVzcG9uc2USbwoQR2V0",
            "QXBwcm92YWxRdWV1ZRIsLnJhdmVucGh5cmUucnBwYW0udjEuR2V0QXBwcm92",
            "YWxRdWV1ZVJlcXVlc3QaLS5yYXZlbnBoeXJlLnJwcGFtLnYxLkdldEFwcHJv",
            "dmFsUXVldWVSZXNwb25zZUIWqgITUmF2ZW5waHlyZS5ScFBhbS5WMWIGcHJv",
            "dG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.RequestStatus), typeof(global::Privetec.ZenneRel.V1.RequestItemStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RequestItemInput), global::Privetec.ZenneRel.V1.RequestItemInput.Parser, new[]{ "ResourceId", "DurationMinutes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SubmitRequestRequest), global::Privetec.ZenneRel.V1.SubmitRequestRequest.Parser, new[]{ "Actor", "Items", "Justification", "ItsmTicketRef", "RequestedStartAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SubmitRequestResponse), global::Privetec.ZenneRel.V1.SubmitRequestResponse.Parser, new[]{ "Status", "RequestId", "RequestNumber", "RequestStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetRequestRequest), global::Privetec.ZenneRel.V1.GetRequestRequest.Parser, new[]{ "Actor", "RequestId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RequestItemSummary), global::Privetec.ZenneRel.V1.RequestItemSummary.Parser, new[]{ "ItemId", "ResourceId", "ResourceDisplay", "Status", "DurationMinutes", "GrantId", "DenialReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RequestSummary), global::Privetec.ZenneRel.V1.RequestSummary.Parser, new[]{ "RequestId", "RequestNumber", "RequestorId", "RequestorDisplay", "Status", "Justification", "Items", "SubmittedAt", "DecisionAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetRequestResponse), global::Privetec.ZenneRel.V1.GetRequestResponse.Parser, new[]{ "Status", "Request" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListRequestsRequest), global::Privetec.ZenneRel.V1.ListRequestsRequest.Parser, new[]{ "Actor", "FilterStatus", "RequestorId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListRequestsResponse), global::Privetec.ZenneRel.V1.ListRequestsResponse.Parser, new[]{ "Status", "Requests", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CancelRequestRequest), global::Privetec.ZenneRel.V1.CancelRequestRequest.Parser, new[]{ "Actor", "RequestId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CancelRequestResponse), global::Privetec.ZenneRel.V1.CancelRequestResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ApproveRequestRequest), global::Privetec.ZenneRel.V1.ApproveRequestRequest.Parser, new[]{ "Actor", "RequestId", "RequestItemId", "Comments", "DurationOverrideMinutes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ApproveRequestResponse), global::Privetec.ZenneRel.V1.ApproveRequestResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DenyRequestRequest), global::Privetec.ZenneRel.V1.DenyRequestRequest.Parser, new[]{ "Actor", "RequestId", "RequestItemId", "DenialReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DenyRequestResponse), global::Privetec.ZenneRel.V1.DenyRequestResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetApprovalQueueRequest), global::Privetec.ZenneRel.V1.GetApprovalQueueRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetApprovalQueueResponse), global::Privetec.ZenneRel.V1.GetApprovalQueueResponse.Parser, new[]{ "Status", "Requests", "Page" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
