#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from notification.proto</summary>
  public static class NotificationReflection {

    #region Descriptor
    /// <summary>
    /// Reading this property is what normally triggers the static constructor. Callers therefore
    /// never see the field before it has been assigned, unless that constructor threw.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No locking is needed here. The CLR finishes the static constructor before any static
      // member is reached, and the field is written only there.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once per application domain. If decoding or building the descriptor
    /// throws, the type becomes permanently unusable, and every later access raises
    /// TypeInitializationException wrapping the original error.
    /// </summary>
    static NotificationReflection() {
      // string.Concat joins the fragments into one Base64 string, so the line split has no effect
      // on the bytes. Editing any fragment changes the serialized descriptor, and malformed Base64
      // makes FromBase64String throw FormatException inside the static constructor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJub3RpZmljYXRpb24ucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaDGNv",
            "bW1vbi5wcm90byKCAQoQU2VuZEFsZXJ0UmVxdWVzdBIRCgl0ZW5hbnRfaWQY",
            "ASABKAkSEgoKYWxlcnRfdHlwZRgCIAEoCRIQCghzZXZlcml0eRgDIAEoCRIP",
            "CgdzdWJqZWN0GAQgASgJEgwKBGJvZHkYBSABKAkSFgoOc291cmNlX25vZGVf",
            "aWQYBiABKAkiYQoRU2VuZEFsZXJ0UmVzcG9uc2USMAoGc3RhdHVzGAEgASgO",
            "MiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIaChJjaGFubmVs",
            "c19hdHRlbXB0ZWQYAiABKAUidwoNQ2hhbm5lbENvbmZpZxISCgpjaGFubmVs",
            "X2lkGAEgASgJEhQKDGNoYW5uZWxfbmFtZRgCIAEoCRIUCgxjaGFubmVsX3R5",
            "cGUYAyABKAkSEwoLY29uZmlnX2pzb24YBCABKAkSEQoJaXNfYWN0aXZlGAUg",
            "ASgIIqYBChRDcmVhdGVDaGFubmVsUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIh",
            "LnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhQKDGNoYW5uZWxf",
            "bmFtZRgCIAEoCRIUCgxjaGFubmVsX3R5cGUYAyABKAkSEwoLY29uZmlnX2pz",
            "b24YBCABKAkSGwoTY29uZmlnX3NlY3JldHNfanNvbhgFIAEoCSJ+ChVDcmVh",
            "dGVDaGFubmVsUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIzCgdjaGFubmVsGAIgASgLMiIucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5DaGFubmVsQ29uZmlnIlkKEUdldENoYW5uZWxS",
            "ZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5B",
            "Y3RvckNvbnRleHQSEgoKY2hhbm5lbF9pZBgCIAEoCSJ7ChJHZXRDaGFubmVs",
            "UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5ScFBhbVN0YXR1cxIzCgdjaGFubmVsGAIgASgLMiIucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5DaGFubmVsQ29uZmlnIncKE0xpc3RDaGFubmVsc1JlcXVlc3QS",
            "MAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29u",
            "dGV4dBIuCgRwYWdlGAIgASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdl",
            "UmVxdWVzdCKvAQoUTGlzdENoYW5uZWxzUmVzcG9uc2USMAoGc3RhdHVzGAEg",
            "ASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxI0CghjaGFu",
            "bmVscxgCIAMoCzIiLnJhdmVucGh5cmUucnBwYW0udjEuQ2hhbm5lbENvbmZp",
            "ZxIvCgRwYWdlGAMgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVz",
            "cG9uc2UiXAoURGVsZXRlQ2hhbm5lbFJlcXVlc3QSMAoFYWN0b3IYASABKAsy",
            "IS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBISCgpjaGFubmVs",
            "X2lkGAIgASgJIkkKFURlbGV0ZUNoYW5uZWxSZXNwb25zZRIwCgZzdGF0dXMY",
            "ASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIloKElRl",
            "c3RDaGFubmVsUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0EhIKCmNoYW5uZWxfaWQYAiABKAkiaAoT",
            "VGVzdENoYW5uZWxSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEg8KB3N1Y2Nlc3MYAiABKAgSDgoG",
            "ZGV0YWlsGAMgASgJIosBChlDcmVhdGVTdWJzY3JpcHRpb25SZXF1ZXN0EjAK",
            "BWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRl",
            "eHQSEgoKY2hhbm5lbF9pZBgCIAEoCRISCgphbGVydF90eXBlGAMgASgJEhQK",
            "DG1pbl9zZXZlcml0eRgEIAEoCSJnChpDcmVhdGVTdWJzY3JpcHRpb25SZXNw",
            "b25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJw",
            "UGFtU3RhdHVzEhcKD3N1YnNjcmlwdGlvbl9pZBgCIAEoCSKQAQoYTGlzdFN1",
            "YnNjcmlwdGlvbnNSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5BY3RvckNvbnRleHQSEgoKY2hhbm5lbF9pZBgCIAEoCRIu",
            "CgRwYWdlGAMgASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVxdWVz",
            "dCJ/ChNTdWJzY3JpcHRpb25TdW1tYXJ5EhcKD3N1YnNjcmlwdGlvbl9pZBgB",
            "IAEoCRISCgpjaGFubmVsX2lkGAIgASgJEhIKCmFsZXJ0X3R5cGUYAyABKAkS",
            "FAoMbWluX3NldmVyaXR5GAQgASgJEhEKCWlzX2FjdGl2ZRgFIAEoCCK/AQoZ",
            "TGlzdFN1YnNjcmlwdGlvbnNSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzEj8KDXN1YnNjcmlwdGlv",
            "bnMYAiADKAsyKC5yYXZlbnBoeXJlLnJwcGFtLnYxLlN1YnNjcmlwdGlvblN1",
            "bW1hcnkSLwoEcGFnZRgDIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuUGFn",
            "ZVJlc3BvbnNlMtIGChNOb3RpZmljYXRpb25TZXJ2aWNlEloKCVNlbmRBbGVy",
            "dBIlLnJhdmVucGh5cmUucnBwYW0udjEuU2VuZEFsZXJ0UmVxdWVzdBomLnJh",
            "dmVucGh5cmUucnBwYW0udjEuU2VuZEFsZXJ0UmVzcG9uc2USZgoNQ3JlYXRl",
            "Q2hhbm5lbBIpLnJhdmVucGh5cmUucnBwYW0udjEuQ3JlYXRlQ2hhbm5lbFJl",
            "cXVlc3QaKi5yYXZlbnBoeXJlLnJwcGFtLnYxLkNyZWF0ZUNoYW5uZWxSZXNw",
            "b25zZRJdCgpHZXRDaGFubmVsEiYucmF2ZW5waHlyZS5ycHBhbS52MS5HZXRD",
            "aGFubmVsUmVxdWVzdBonLnJhdmVucGh5cmUucnBwYW0udjEuR2V0Q2hhbm5l",
            "bFJlc3BvbnNlEmMKDExpc3RDaGFubmVscxIoLnJhdmVucGh5cmUucnBwYW0u",
            "djEuTGlzdENoYW5uZWxzUmVxdWVzdBopLnJhdmVucGh5cmUucnBwYW0udjEu",
            "TGlzdENoYW5uZWxzUmVzcG9uc2USZgoNRGVsZXRlQ2hhbm5lbBIpLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuRGVsZXRlQ2hhbm5lbFJlcXVlc3QaKi5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLkRlbGV0ZUNoYW5uZWxSZXNwb25zZRJgCgtUZXN0Q2hh",
            "bm5lbBInLnJhdmVucGh5cmUucnBwYW0udjEuVGVzdENoYW5uZWxSZXF1ZXN0",
            "GigucmF2ZW5waHlyZS5ycHBhbS52MS5UZXN0Q2hhbm5lbFJlc3BvbnNlEnUK",
            "EkNyZWF0ZVN1YnNjcmlwdGlvbhIuLnJhdmVucGh5cmUucnBwYW0udjEuQ3Jl",
            "YXRlU3Vic2NyaXB0aW9uUmVxdWVzdBovLnJhdmVucGh5cmUucnBwYW0udjEu",
            "Q3JlYXRlU3Vic2NyaXB0aW9uUmVzcG9uc2UScgoRTGlzdFN1YnNjcmlwdGlv",
            "bnMSLS5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RTdWJzY3JpcHRpb25zUmVx",
            "dWVzdBouLnJhdmVucGh5cmUucnBwYW0udjEuTGlzdFN1YnNjcmlwdGlvbnNS",
            "ZXNwb25zZUIWqgITUmF2ZW5waHlyZS5ScFBhbS5WMWIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SendAlertRequest), global::Privetec.ZenneRel.V1.SendAlertRequest.Parser, new[]{ "TenantId", "AlertType", "Severity", "Subject", "Body", "SourceNodeId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SendAlertResponse), global::Privetec.ZenneRel.V1.SendAlertResponse.Parser, new[]{ "Status", "ChannelsAttempted" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ChannelConfig), global::Privetec.ZenneRel.V1.ChannelConfig.Parser, new[]{ "ChannelId", "ChannelName", "ChannelType", "ConfigJson", "IsActive" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateChannelRequest), global::Privetec.ZenneRel.V1.CreateChannelRequest.Parser, new[]{ "Actor", "ChannelName", "ChannelType", "ConfigJson", "ConfigSecretsJson" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateChannelResponse), global::Privetec.ZenneRel.V1.CreateChannelResponse.Parser, new[]{ "Status", "Channel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetChannelRequest), global::Privetec.ZenneRel.V1.GetChannelRequest.Parser, new[]{ "Actor", "ChannelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetChannelResponse), global::Privetec.ZenneRel.V1.GetChannelResponse.Parser, new[]{ "Status", "Channel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListChannelsRequest), global::Privetec.ZenneRel.V1.ListChannelsRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListChannelsResponse), global::Privetec.ZenneRel.V1.ListChannelsResponse.Parser, new[]{ "Status", "Channels", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DeleteChannelRequest), global::Privetec.ZenneRel.V1.DeleteChannelRequest.Parser, new[]{ "Actor", "ChannelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DeleteChannelResponse), global::Privetec.ZenneRel.V1.DeleteChannelResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TestChannelRequest), global::Privetec.ZenneRel.V1.TestChannelRequest.Parser, new[]{ "Actor", "ChannelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.TestChannelResponse), global::Privetec.ZenneRel.V1.TestChannelResponse.Parser, new[]{ "Status", "Success", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateSubscriptionRequest), global::Privetec.ZenneRel.V1.CreateSubscriptionRequest.Parser, new[]{ "Actor", "ChannelId", "AlertType", "MinSeverity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateSubscriptionResponse), global::Privetec.ZenneRel.V1.CreateSubscriptionResponse.Parser, new[]{ "Status", "SubscriptionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListSubscriptionsRequest), global::Privetec.ZenneRel.V1.ListSubscriptionsRequest.Parser, new[]{ "Actor", "ChannelId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SubscriptionSummary), global::Privetec.ZenneRel.V1.SubscriptionSummary.Parser, new[]{ "SubscriptionId", "ChannelId", "AlertType", "MinSeverity", "IsActive" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListSubscriptionsResponse), global::Privetec.ZenneRel.V1.ListSubscriptionsResponse.Parser, new[]{ "Status", "Subscriptions", "Page" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
