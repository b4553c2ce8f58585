#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from module.proto</summary>
  public static partial class ModuleReflection {

    #region Descriptor
    /// <summary>File descriptor for module.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check is needed because reaching this getter first runs the static constructor,
      // which assigns the field. If that constructor throws, for example on bad Base64 or a
      // failing dependency, the runtime wraps the error in a TypeInitializationException and
      // rethrows it on this access and on every later one.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor below and never reassigned. Because the runtime
    /// publishes static constructor results before any other thread can read them, every thread
    /// that reads this through Descriptor sees the same fully built instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain, before the first use of any static member of this class.
    /// The Base64 decode must come before the FromGeneratedCode call because that call parses the
    /// decoded bytes. Reading TimestampReflection.Descriptor and CommonReflection.Descriptor inside
    /// the call first runs their own static constructors, so each dependency's descriptor is built
    /// before this one.
    /// </summary>
    static ModuleReflection() {
      // The pieces are joined without separators into one Base64 text. A stray character or broken
      // padding anywhere makes Convert.FromBase64String throw a FormatException, which surfaces as
      // the type initialization failure described above. The decoded bytes are a serialized
      // descriptor of the schema. They must stay in step with the type table passed below, so a
      // change to one without the other breaks descriptor building or binds fields to the wrong
      // properties.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgxtb2R1bGUucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaH2dvb2dsZS9w",
            "cm90b2J1Zi90aW1lc3RhbXAucHJvdG8aDGNvbW1vbi5wcm90byJ1ChRJbnN0",
            "YWxsTW9kdWxlUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0EhQKDHJtb2RfcGFja2FnZRgCIAEoDBIV",
            "Cg1ybW9kX2ZpbGVuYW1lGAMgASgJIukBCg1Nb2R1bGVTdW1tYXJ5EhEKCW1v",
            "ZHVsZV9pZBgBIAEoCRIUCgxkaXNwbGF5X25hbWUYAiABKAkSDwoHdmVyc2lv",
            "bhgDIAEoCRIWCg5wdWJsaXNoZXJfdHlwZRgEIAEoCRIOCgZhdXRob3IYBSAB",
            "KAkSFAoMY2FwYWJpbGl0aWVzGAYgAygJEhIKCmlzX2VuYWJsZWQYByABKAgS",
            "GgoSbGFzdF9oZWFsdGhfc3RhdHVzGAggASgJEjAKDGluc3RhbGxlZF9hdBgJ",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAikwEKFUluc3RhbGxN",
            "b2R1bGVSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlJwUGFtU3RhdHVzEjIKBm1vZHVsZRgCIAEoCzIiLnJhdmVucGh5",
            "cmUucnBwYW0udjEuTW9kdWxlU3VtbWFyeRIUCgxlcnJvcl9kZXRhaWwYAyAB",
            "KAkiXQoWVW5pbnN0YWxsTW9kdWxlUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIh",
            "LnJhdmVucGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0EhEKCW1vZHVsZV9p",
            "ZBgCIAEoCSJLChdVbmluc3RhbGxNb2R1bGVSZXNwb25zZRIwCgZzdGF0dXMY",
            "ASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIloKE0Vu",
            "YWJsZU1vZHVsZVJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkFjdG9yQ29udGV4dBIRCgltb2R1bGVfaWQYAiABKAkiSAoU",
            "RW5hYmxlTW9kdWxlUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cyJbChREaXNhYmxlTW9kdWxlUmVx",
            "dWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuQWN0",
            "b3JDb250ZXh0EhEKCW1vZHVsZV9pZBgCIAEoCSJJChVEaXNhYmxlTW9kdWxl",
            "UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5ScFBhbVN0YXR1cyJXChBHZXRNb2R1bGVSZXF1ZXN0EjAKBWFjdG9yGAEg",
            "ASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSEQoJbW9k",
            "dWxlX2lkGAIgASgJInkKEUdldE1vZHVsZVJlc3BvbnNlEjAKBnN0YXR1cxgB",
            "IAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSMgoGbW9k",
            "dWxlGAIgASgLMiIucmF2ZW5waHlyZS5ycHBhbS52MS5Nb2R1bGVTdW1tYXJ5",
            "InYKEkxpc3RNb2R1bGVzUmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuQWN0b3JDb250ZXh0Ei4KBHBhZ2UYAiABKAsyIC5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXF1ZXN0Iq0BChNMaXN0TW9kdWxl",
            "c1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0u",
            "djEuUnBQYW1TdGF0dXMSMwoHbW9kdWxlcxgCIAMoCzIiLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuTW9kdWxlU3VtbWFyeRIvCgRwYWdlGAMgASgLMiEucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5QYWdlUmVzcG9uc2UiXwoYQ2hlY2tNb2R1bGVIZWFs",
            "dGhSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5BY3RvckNvbnRleHQSEQoJbW9kdWxlX2lkGAIgASgJInQKGUNoZWNrTW9k",
            "dWxlSGVhbHRoUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIVCg1oZWFsdGhfc3RhdHVzGAIgASgJ",
            "Eg4KBmRldGFpbBgDIAEoCSL5AQodRXhlY3V0ZU1vZHVsZU9wZXJhdGlvblJl",
            "cXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFj",
            "dG9yQ29udGV4dBIRCgltb2R1bGVfaWQYAiABKAkSOwoJb3BlcmF0aW9uGAMg",
            "ASgOMigucmF2ZW5waHlyZS5ycHBhbS52MS5Nb2R1bGVPcGVyYXRpb25UeXBl",
            "EhAKCGdyYW50X2lkGAQgASgJEhMKC3Jlc291cmNlX2lkGAUgASgJEg8KB3Vz",
            "ZXJfaWQYBiABKAkSHgoWcmVzb3VyY2VfbWV0YWRhdGFfanNvbhgHIAEoCSKo",
            "AQoeRXhlY3V0ZU1vZHVsZU9wZXJhdGlvblJlc3BvbnNlEjAKBnN0YXR1cxgB",
            "IAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSFgoOYWN0",
            "aW9uX3N1bW1hcnkYAiABKAkSEwoLb3V0cHV0X2pzb24YAyABKAkSFAoMZXJy",
            "b3JfZGV0YWlsGAQgASgJEhEKCXJldHJ5YWJsZRgFIAEoCCKFAQoVV3JpdGVN",
            "b2R1bGVMb2dSZXF1ZXN0EhEKCXRlbmFudF9pZBgBIAEoCRIRCgltb2R1bGVf",
            "aWQYAiABKAkSDQoFbGV2ZWwYAyABKAkSDwoHbWVzc2FnZRgEIAEoCRIUCgxj",
            "b250ZXh0X2pzb24YBSABKAkSEAoIZ3JhbnRfaWQYBiABKAkiSgoWV3JpdGVN",
            "b2R1bGVMb2dSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzIl0KFkdldE1vZHVsZUNvbmZpZ1JlcXVl",
            "c3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9y",
            "Q29udGV4dBIRCgltb2R1bGVfaWQYAiABKAkicgoXR2V0TW9kdWxlQ29uZmln",
            "UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5ycHBhbS52",
            "MS5ScFBhbVN0YXR1cxITCgtjb25maWdfanNvbhgCIAEoCRIQCghpc192YWxp",
            "ZBgDIAEoCCJyChZTZXRNb2R1bGVDb25maWdSZXF1ZXN0EjAKBWFjdG9yGAEg",
            "ASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSEQoJbW9k",
            "dWxlX2lkGAIgASgJEhMKC2NvbmZpZ19qc29uGAMgASgJIl0KF1NldE1vZHVs",
            "ZUNvbmZpZ1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuUnBQYW1TdGF0dXMSEAoIaXNfdmFsaWQYAiABKAgqxgEKE01v",
            "ZHVsZU9wZXJhdGlvblR5cGUSGQoVTU9EVUxFX09QX1VOU1BFQ0lGSUVEEAAS",
            "GgoWTU9EVUxFX09QX0dSQU5UX0FDQ0VTUxABEhsKF01PRFVMRV9PUF9SRVZP",
            "S0VfQUNDRVNTEAISGQoVTU9EVUxFX09QX0xPT0tVUF9VU0VSEAMSHwobTU9E",
            "VUxFX09QX1JPVEFURV9DUkVERU5USUFMEAQSHwobTU9EVUxFX09QX1ZFUklG",
            "WV9DUkVERU5USUFMEAUytgkKFE1vZHVsZU1hbmFnZXJTZXJ2aWNlEmYKDUlu",
            "c3RhbGxNb2R1bGUSKS5yYXZlbnBoeXJlLnJwcGFtLnYxLkluc3RhbGxNb2R1",
            "bGVSZXF1ZXN0GioucmF2ZW5waHlyZS5ycHBhbS52MS5JbnN0YWxsTW9kdWxl",
            "UmVzcG9uc2USbAoPVW5pbnN0YWxsTW9kdWxlEisucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5Vbmluc3RhbGxNb2R1bGVSZXF1ZXN0GiwucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5Vbmluc3RhbGxNb2R1bGVSZXNwb25zZRJjCgxFbmFibGVNb2R1bGUS",
            "KC5yYXZlbnBoeXJlLnJwcGFtLnYxLkVuYWJsZU1vZHVsZVJlcXVlc3QaKS5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkVuYWJsZU1vZHVsZVJlc3BvbnNlEmYKDURp",
            "c2FibGVNb2R1bGUSKS5yYXZlbnBoeXJlLnJwcGFtLnYxLkRpc2FibGVNb2R1",
            "bGVSZXF1ZXN0GioucmF2ZW5waHlyZS5ycHBhbS52MS5EaXNhYmxlTW9kdWxl",
            "UmVzcG9uc2USWgoJR2V0TW9kdWxlEiUucmF2ZW5waHlyZS5ycHBhbS52MS5H",
            "ZXRNb2R1bGVSZXF1ZXN0GiYucmF2ZW5waHlyZS5ycHBhbS52MS5HZXRNb2R1",
            "bGVSZXNwb25zZRJgCgtMaXN0TW9kdWxlcxInLnJhdmVucGh5cmUucnBwYW0u",
            "djEuTGlzdE1vZHVsZXNSZXF1ZXN0GigucmF2ZW5waHlyZS5ycHBhbS52MS5M",
            "aXN0TW9kdWxlc1Jlc3BvbnNlEnIKEUNoZWNrTW9kdWxlSGVhbHRoEi0ucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5DaGVja01vZHVsZUhlYWx0aFJlcXVlc3QaLi5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkNoZWNrTW9kdWxlSGVhbHRoUmVzcG9uc2US",
            "gQEKFkV4ZWN1dGVNb2R1bGVPcGVyYXRpb24SMi5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLkV4ZWN1dGVNb2R1bGVPcGVyYXRpb25SZXF1ZXN0GjMucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5FeGVjdXRlTW9kdWxlT3BlcmF0aW9uUmVzcG9uc2USaQoO",
            "V3JpdGVNb2R1bGVMb2cSKi5yYXZlbnBoeXJlLnJwcGFtLnYxLldyaXRlTW9k",
            "dWxlTG9nUmVxdWVzdBorLnJhdmVucGh5cmUucnBwYW0udjEuV3JpdGVNb2R1",
            "bGVMb2dSZXNwb25zZRJsCg9HZXRNb2R1bGVDb25maWcSKy5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkdldE1vZHVsZUNvbmZpZ1JlcXVlc3QaLC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkdldE1vZHVsZUNvbmZpZ1Jlc3BvbnNlEmwKD1NldE1vZHVs",
            "ZUNvbmZpZxIrLnJhdmVucGh5cmUucnBwYW0udjEuU2V0TW9kdWxlQ29uZmln",
            "UmVxdWVzdBosLnJhdmVucGh5cmUucnBwYW0udjEuU2V0TW9kdWxlQ29uZmln",
            "UmVzcG9uc2VCFqoCE1JhdmVucGh5cmUuUnBQYW0uVjFiBnByb3RvMw=="));
      // The second argument supplies the already-built descriptors that this schema imports, so
      // references to types defined in those files can be resolved while the descriptor is
      // cross-linked. The outer GeneratedClrTypeInfo lists ModuleOperationType as the single
      // top-level enum, passes null for file-level extensions, and gives one entry per top-level
      // message. The library pairs each entry with a message in the serialized descriptor by
      // position, so the entries must keep the same order as those messages. In each entry, the
      // static Parser lets reflection-based code build instances, and the name array binds fields
      // to C# properties by position. For example, InstallModuleRequest's "Actor", "RmodPackage"
      // and "RmodFilename" bind to its first, second and third fields. The four trailing nulls
      // mean the message declares no oneofs, nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new global::System.Type[] {typeof(global::Privetec.ZenneRel.V1.ModuleOperationType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InstallModuleRequest), global::Privetec.ZenneRel.V1.InstallModuleRequest.Parser, new[]{ "Actor", "RmodPackage", "RmodFilename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ModuleSummary), global::Privetec.ZenneRel.V1.ModuleSummary.Parser, new[]{ "ModuleId", "DisplayName", "Version", "PublisherType", "Author", "Capabilities", "IsEnabled", "LastHealthStatus", "InstalledAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.InstallModuleResponse), global::Privetec.ZenneRel.V1.InstallModuleResponse.Parser, new[]{ "Status", "Module", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UninstallModuleRequest), global::Privetec.ZenneRel.V1.UninstallModuleRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UninstallModuleResponse), global::Privetec.ZenneRel.V1.UninstallModuleResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.EnableModuleRequest), global::Privetec.ZenneRel.V1.EnableModuleRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.EnableModuleResponse), global::Privetec.ZenneRel.V1.EnableModuleResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DisableModuleRequest), global::Privetec.ZenneRel.V1.DisableModuleRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DisableModuleResponse), global::Privetec.ZenneRel.V1.DisableModuleResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetModuleRequest), global::Privetec.ZenneRel.V1.GetModuleRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetModuleResponse), global::Privetec.ZenneRel.V1.GetModuleResponse.Parser, new[]{ "Status", "Module" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListModulesRequest), global::Privetec.ZenneRel.V1.ListModulesRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListModulesResponse), global::Privetec.ZenneRel.V1.ListModulesResponse.Parser, new[]{ "Status", "Modules", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckModuleHealthRequest), global::Privetec.ZenneRel.V1.CheckModuleHealthRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckModuleHealthResponse), global::Privetec.ZenneRel.V1.CheckModuleHealthResponse.Parser, new[]{ "Status", "HealthStatus", "Detail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ExecuteModuleOperationRequest), global::Privetec.ZenneRel.V1.ExecuteModuleOperationRequest.Parser, new[]{ "Actor", "ModuleId", "Operation", "GrantId", "ResourceId", "UserId", "ResourceMetadataJson" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ExecuteModuleOperationResponse), global::Privetec.ZenneRel.V1.ExecuteModuleOperationResponse.Parser, new[]{ "Status", "ActionSummary", "OutputJson", "ErrorDetail", "Retryable" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteModuleLogRequest), global::Privetec.ZenneRel.V1.WriteModuleLogRequest.Parser, new[]{ "TenantId", "ModuleId", "Level", "Message", "ContextJson", "GrantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.WriteModuleLogResponse), global::Privetec.ZenneRel.V1.WriteModuleLogResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetModuleConfigRequest), global::Privetec.ZenneRel.V1.GetModuleConfigRequest.Parser, new[]{ "Actor", "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetModuleConfigResponse), global::Privetec.ZenneRel.V1.GetModuleConfigResponse.Parser, new[]{ "Status", "ConfigJson", "IsValid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SetModuleConfigRequest), global::Privetec.ZenneRel.V1.SetModuleConfigRequest.Parser, new[]{ "Actor", "ModuleId", "ConfigJson" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.SetModuleConfigResponse), global::Privetec.ZenneRel.V1.SetModuleConfigResponse.Parser, new[]{ "Status", "IsValid" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
