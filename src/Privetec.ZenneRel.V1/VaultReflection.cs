#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using sys = global::System;
using scg = global::System.Collections.Generic;
using pbg = global::Google.Protobuf.WellKnownTypes;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from vault.proto</summary>
  public static class VaultReflection {

    #region Descriptor
    /// <summary>File descriptor for vault.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field assigned by the static constructor. C# guarantees that constructor has
      // finished before this getter first runs, so callers never see it unset unless construction
      // threw. In that case this getter, and every other access to the class, throws
      // TypeInitializationException wrapping the original error. Every caller gets the same
      // object, so no read builds a new descriptor or repeats the decoding work.
      get { return descriptor; }
    }
    /// <summary>
    /// Written once, as the last step of the static constructor, and never reassigned anywhere in
    /// this class. It holds the descriptor already linked to its Timestamp and common dependencies,
    /// so lookups made through it can resolve references into those files without further setup.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain under its type-initialization lock.
    /// Threads that read Descriptor at the same moment therefore wait for a single build instead of
    /// racing to create several. The order inside matters: the bytes must be decoded before the
    /// runtime can parse them. The dependency descriptors are read as call arguments before parsing
    /// starts, which runs their own static constructors first. A failure anywhere here, from bad
    /// Base64 to a type list that disagrees with the bytes, is kept by the runtime and rethrown on
    /// each later use of the class.
    /// </summary>
    static VaultReflection() {
      // The literal pieces only split one long Base64 text over short lines. string.Concat joins
      // them with no separator, so the split points carry no meaning and the decoder sees a single
      // string. Convert.FromBase64String throws FormatException when the total length or any
      // character is invalid, which stops the static constructor before any descriptor is built.
      // An edit that still decodes cleanly produces different bytes, which the next call must
      // parse and pair with the CLR type lists below, so the text and those lists have to stay in
      // step.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgt2YXVsdC5wcm90bxITcmF2ZW5waHlyZS5ycHBhbS52MRofZ29vZ2xlL3By",
            "b3RvYnVmL3RpbWVzdGFtcC5wcm90bxoMY29tbW9uLnByb3RvIqECChJDcmVh",
            "dGVFbnRyeVJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLkFjdG9yQ29udGV4dBISCgplbnRyeV9uYW1lGAIgASgJEjcKCmVu",
            "dHJ5X3R5cGUYAyABKA4yIy5yYXZlbnBoeXJlLnJwcGFtLnYxLlZhdWx0RW50",
            "cnlUeXBlEhMKC3Jlc291cmNlX2lkGAQgASgJEhAKCHVzZXJuYW1lGAUgASgJ",
            "EhgKEGNyZWRlbnRpYWxfdmFsdWUYBiABKAkSPAoPcm90YXRpb25fcG9saWN5",
            "GAcgASgOMiMucmF2ZW5waHlyZS5ycHBhbS52MS5Sb3RhdGlvblBvbGljeRIN",
            "CgVub3RlcxgIIAEoCSJ6ChNDcmVhdGVFbnRyeVJlc3BvbnNlEjAKBnN0YXR1",
            "cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSFgoO",
            "dmF1bHRfZW50cnlfaWQYAiABKAkSGQoRY3JlZGVudGlhbF9tYXNrZWQYAyAB",
            "KAkiWwoPR2V0RW50cnlSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFgoOdmF1bHRfZW50cnlfaWQY",
            "AiABKAki4AMKEVZhdWx0RW50cnlTdW1tYXJ5EhYKDnZhdWx0X2VudHJ5X2lk",
            "GAEgASgJEhIKCmVudHJ5X25hbWUYAiABKAkSNwoKZW50cnlfdHlwZRgDIAEo",
            "DjIjLnJhdmVucGh5cmUucnBwYW0udjEuVmF1bHRFbnRyeVR5cGUSEwoLcmVz",
            "b3VyY2VfaWQYBCABKAkSEAoIdXNlcm5hbWUYBSABKAkSGQoRY3JlZGVudGlh",
            "bF9tYXNrZWQYBiABKAkSPAoPcm90YXRpb25fcG9saWN5GAcgASgOMiMucmF2",
            "ZW5waHlyZS5ycHBhbS52MS5Sb3RhdGlvblBvbGljeRIzCg9sYXN0X3JvdGF0",
            "ZWRfYXQYCCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEjQKEG5l",
            "eHRfcm90YXRpb25fYXQYCSABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEh4KFnJvdGF0aW9uX2ZhaWx1cmVfY291bnQYCiABKAUSFgoOY2hlY2tv",
            "dXRfY291bnQYCyABKAUSNAoQbGFzdF9jaGVja291dF9hdBgMIAEoCzIaLmdv",
            "b2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFbm90ZXMYDSABKAkiewoQR2V0",
            "RW50cnlSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlJwUGFtU3RhdHVzEjUKBWVudHJ5GAIgASgLMiYucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5WYXVsdEVudHJ5U3VtbWFyeSLFAQoSTGlzdEVudHJpZXNS",
            "ZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBhbS52MS5B",
            "Y3RvckNvbnRleHQSOAoLZmlsdGVyX3R5cGUYAiABKA4yIy5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlZhdWx0RW50cnlUeXBlEhMKC3Jlc291cmNlX2lkGAMgASgJ",
            "Ei4KBHBhZ2UYBCABKAsyIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlBhZ2VSZXF1",
            "ZXN0IrEBChNMaXN0RW50cmllc1Jlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIg",
            "LnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSNwoHZW50cmllcxgC",
            "IAMoCzImLnJhdmVucGh5cmUucnBwYW0udjEuVmF1bHRFbnRyeVN1bW1hcnkS",
            "LwoEcGFnZRgDIAEoCzIhLnJhdmVucGh5cmUucnBwYW0udjEuUGFnZVJlc3Bv",
            "bnNlInsKF1VwZGF0ZUNyZWRlbnRpYWxSZXF1ZXN0EjAKBWFjdG9yGAEgASgL",
            "MiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFgoOdmF1bHRf",
            "ZW50cnlfaWQYAiABKAkSFgoObmV3X2NyZWRlbnRpYWwYAyABKAkiZwoYVXBk",
            "YXRlQ3JlZGVudGlhbFJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSGQoRY3JlZGVudGlhbF9tYXNr",
            "ZWQYAiABKAkiXgoSRGVsZXRlRW50cnlSZXF1ZXN0EjAKBWFjdG9yGAEgASgL",
            "MiEucmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFgoOdmF1bHRf",
            "ZW50cnlfaWQYAiABKAkiRwoTRGVsZXRlRW50cnlSZXNwb25zZRIwCgZzdGF0",
            "dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIncK",
            "GUNoZWNrb3V0Q3JlZGVudGlhbFJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIWCg52YXVsdF9lbnRy",
            "eV9pZBgCIAEoCRIQCghncmFudF9pZBgDIAEoCSKVAQoaQ2hlY2tvdXRDcmVk",
            "ZW50aWFsUmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHlyZS5y",
            "cHBhbS52MS5ScFBhbVN0YXR1cxIYChBjcmVkZW50aWFsX3ZhbHVlGAIgASgJ",
            "EhkKEWNyZWRlbnRpYWxfbWFza2VkGAMgASgJEhAKCHVzZXJuYW1lGAQgASgJ",
            "InkKF1JvdGF0ZUNyZWRlbnRpYWxSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFgoOdmF1bHRfZW50",
            "cnlfaWQYAiABKAkSFAoMdHJpZ2dlcmVkX2J5GAMgASgJImcKGFJvdGF0ZUNy",
            "ZWRlbnRpYWxSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLlJwUGFtU3RhdHVzEhkKEWNyZWRlbnRpYWxfbWFza2VkGAIg",
            "ASgJIlwKEFJvdGF0ZURla1JlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBIWCg52YXVsdF9lbnRyeV9p",
            "ZBgCIAEoCSJFChFSb3RhdGVEZWtSZXNwb25zZRIwCgZzdGF0dXMYASABKA4y",
            "IC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIoMBChhHZXRTZXJ2",
            "aWNlQWNjb3VudFJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkFjdG9yQ29udGV4dBI1CgRyb2xlGAIgASgOMicucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5TZXJ2aWNlQWNjb3VudFJvbGUitQEKGUdldFNlcnZp",
            "Y2VBY2NvdW50UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIWCg52YXVsdF9lbnRyeV9pZBgCIAEo",
            "CRIcChRkaXJlY3RvcnlfaWRlbnRpZmllchgDIAEoCRIYChBjcmVkZW50aWFs",
            "X3ZhbHVlGAQgASgJEhYKDmRpcmVjdG9yeV90eXBlGAUgASgJIoYBChtWZXJp",
            "ZnlTZXJ2aWNlQWNjb3VudFJlcXVlc3QSMAoFYWN0b3IYASABKAsyIS5yYXZl",
            "bnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4dBI1CgRyb2xlGAIgASgOMicu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5TZXJ2aWNlQWNjb3VudFJvbGUiowEKHFZl",
            "cmlmeVNlcnZpY2VBY2NvdW50UmVzcG9uc2USMAoGc3RhdHVzGAEgASgOMiAu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIQCgh2ZXJpZmllZBgC",
            "IAEoCBIOCgZkZXRhaWwYAyABKAkSLwoLdmVyaWZpZWRfYXQYBCABKAsyGi5n",
            "b29nbGUucHJvdG9idWYuVGltZXN0YW1wIhQKElZhdWx0SGVhbHRoUmVxdWVz",
            "dCJxChNWYXVsdEhlYWx0aFJlc3BvbnNlEjAKBnN0YXR1cxgBIAEoDjIgLnJh",
            "dmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSEgoKa2VrX2xvYWRlZBgC",
            "IAEoCBIUCgxkYl9yZWFjaGFibGUYAyABKAgqxwIKDlZhdWx0RW50cnlUeXBl",
            "EiAKHFZBVUxUX0VOVFJZX1RZUEVfVU5TUEVDSUZJRUQQABIYChRWQVVMVF9F",
            "TlRSWV9QQVNTV09SRBABEhcKE1ZBVUxUX0VOVFJZX1NTSF9LRVkQAhIXChNW",
            "QVVMVF9FTlRSWV9BUElfS0VZEAMSGwoXVkFVTFRfRU5UUllfQ0VSVElGSUNB",
            "VEUQBBIjCh9WQVVMVF9FTlRSWV9TRVJWSUNFX0FDQ09VTlRfRFJBEAUSIgoe",
            "VkFVTFRfRU5UUllfU0VSVklDRV9BQ0NPVU5UX1BBEAYSIwofVkFVTFRfRU5U",
            "UllfU0VSVklDRV9BQ0NPVU5UX0FSQRAHEh8KG1ZBVUxUX0VOVFJZX1JBR19M",
            "TE1fQVBJX0tFWRAIEhsKF1ZBVUxUX0VOVFJZX0JSRUFLX0dMQVNTEAkqwQEK",
            "DlJvdGF0aW9uUG9saWN5Eh8KG1JPVEFUSU9OX1BPTElDWV9VTlNQRUNJRklF",
            "RBAAEhoKFlJPVEFUSU9OX1BPTElDWV9NQU5VQUwQARIZChVST1RBVElPTl9Q",
            "T0xJQ1lfREFJTFkQAhIaChZST1RBVElPTl9QT0xJQ1lfV0VFS0xZEAMSGwoX",
            "Uk9UQVRJT05fUE9MSUNZX01PTlRITFkQBBIeChpST1RBVElPTl9QT0xJQ1lf",
            "T05fQ0hFQ0tJThAFMpUJCgxWYXVsdFNlcnZpY2USYAoLQ3JlYXRlRW50cnkS",
            "Jy5yYXZlbnBoeXJlLnJwcGFtLnYxLkNyZWF0ZUVudHJ5UmVxdWVzdBooLnJh",
            "dmVucGh5cmUucnBwYW0udjEuQ3JlYXRlRW50cnlSZXNwb25zZRJXCghHZXRF",
            "bnRyeRIkLnJhdmVucGh5cmUucnBwYW0udjEuR2V0RW50cnlSZXF1ZXN0GiUu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5HZXRFbnRyeVJlc3BvbnNlEmAKC0xpc3RF",
            "bnRyaWVzEicucmF2ZW5waHlyZS5ycHBhbS52MS5MaXN0RW50cmllc1JlcXVl",
            "c3QaKC5yYXZlbnBoeXJlLnJwcGFtLnYxLkxpc3RFbnRyaWVzUmVzcG9uc2US",
            "bwoQVXBkYXRlQ3JlZGVudGlhbBIsLnJhdmVucGh5cmUucnBwYW0udjEuVXBk",
            "YXRlQ3JlZGVudGlhbFJlcXVlc3QaLS5yYXZlbnBoeXJlLnJwcGFtLnYxLlVw",
            "ZGF0ZUNyZWRlbnRpYWxSZXNwb25zZRJgCgtEZWxldGVFbnRyeRInLnJhdmVu",
            "cGh5cmUucnBwYW0udjEuRGVsZXRlRW50cnlSZXF1ZXN0GigucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5EZWxldGVFbnRyeVJlc3BvbnNlEnUKEkNoZWNrb3V0Q3Jl",
            "ZGVudGlhbBIuLnJhdmVucGh5cmUucnBwYW0udjEuQ2hlY2tvdXRDcmVkZW50",
            "aWFsUmVxdWVzdBovLnJhdmVucGh5cmUucnBwYW0udjEuQ2hlY2tvdXRDcmVk",
            "ZW50aWFsUmVzcG9uc2USbwoQUm90YXRlQ3JlZGVudGlhbBIsLnJhdmVucGh5",
            "cmUucnBwYW0udjEuUm90YXRlQ3JlZGVudGlhbFJlcXVlc3QaLS5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlJvdGF0ZUNyZWRlbnRpYWxSZXNwb25zZRJaCglSb3Rh",
            "dGVEZWsSJS5yYXZlbnBoeXJlLnJwcGFtLnYxLlJvdGF0ZURla1JlcXVlc3Qa",
            "Ji5yYXZlbnBoeXJlLnJwcGFtLnYxLlJvdGF0ZURla1Jlc3BvbnNlEnIKEUdl",
            "dFNlcnZpY2VBY2NvdW50Ei0ucmF2ZW5waHlyZS5ycHBhbS52MS5HZXRTZXJ2",
            "aWNlQWNjb3VudFJlcXVlc3QaLi5yYXZlbnBoeXJlLnJwcGFtLnYxLkdldFNl",
            "cnZpY2VBY2NvdW50UmVzcG9uc2USewoUVmVyaWZ5U2VydmljZUFjY291bnQS",
            "MC5yYXZlbnBoeXJlLnJwcGFtLnYxLlZlcmlmeVNlcnZpY2VBY2NvdW50UmVx",
            "dWVzdBoxLnJhdmVucGh5cmUucnBwYW0udjEuVmVyaWZ5U2VydmljZUFjY291",
            "bnRSZXNwb25zZRJgCgtIZWFsdGhDaGVjaxInLnJhdmVucGh5cmUucnBwYW0u",
            "djEuVmF1bHRIZWFsdGhSZXF1ZXN0GigucmF2ZW5waHlyZS5ycHBhbS52MS5W",
            "YXVsdEhlYWx0aFJlc3BvbnNlQhaqAhNSYXZlbnBoeXJlLlJwUGFtLlYxYgZw",
            "cm90bzM="));
      // Links the decoded bytes into a descriptor. The dependency array supplies the Timestamp and
      // common descriptors so that references in the bytes resolve. Enum types and message entries
      // are matched by position to the declarations in the bytes: two enums, then twenty-three
      // messages. Each message's name array maps to CLR properties in field order, so
      // CreateEntryRequest's eight names pair with its eight fields starting at Actor, while
      // VaultHealthRequest passes null instead. The outer null means no file-level extensions.
      // Each entry's four trailing nulls mean no oneofs, nested enums, extensions or nested
      // messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.VaultEntryType), typeof(global::Privetec.ZenneRel.V1.RotationPolicy), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateEntryRequest), global::Privetec.ZenneRel.V1.CreateEntryRequest.Parser, new[]{ "Actor", "EntryName", "EntryType", "ResourceId", "Username", "CredentialValue", "RotationPolicy", "Notes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CreateEntryResponse), global::Privetec.ZenneRel.V1.CreateEntryResponse.Parser, new[]{ "Status", "VaultEntryId", "CredentialMasked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetEntryRequest), global::Privetec.ZenneRel.V1.GetEntryRequest.Parser, new[]{ "Actor", "VaultEntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VaultEntrySummary), global::Privetec.ZenneRel.V1.VaultEntrySummary.Parser, new[]{ "VaultEntryId", "EntryName", "EntryType", "ResourceId", "Username", "CredentialMasked", "RotationPolicy", "LastRotatedAt", "NextRotationAt", "RotationFailureCount", "CheckoutCount", "LastCheckoutAt", "Notes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetEntryResponse), global::Privetec.ZenneRel.V1.GetEntryResponse.Parser, new[]{ "Status", "Entry" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListEntriesRequest), global::Privetec.ZenneRel.V1.ListEntriesRequest.Parser, new[]{ "Actor", "FilterType", "ResourceId", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ListEntriesResponse), global::Privetec.ZenneRel.V1.ListEntriesResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UpdateCredentialRequest), global::Privetec.ZenneRel.V1.UpdateCredentialRequest.Parser, new[]{ "Actor", "VaultEntryId", "NewCredential" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UpdateCredentialResponse), global::Privetec.ZenneRel.V1.UpdateCredentialResponse.Parser, new[]{ "Status", "CredentialMasked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DeleteEntryRequest), global::Privetec.ZenneRel.V1.DeleteEntryRequest.Parser, new[]{ "Actor", "VaultEntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.DeleteEntryResponse), global::Privetec.ZenneRel.V1.DeleteEntryResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckoutCredentialRequest), global::Privetec.ZenneRel.V1.CheckoutCredentialRequest.Parser, new[]{ "Actor", "VaultEntryId", "GrantId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.CheckoutCredentialResponse), global::Privetec.ZenneRel.V1.CheckoutCredentialResponse.Parser, new[]{ "Status", "CredentialValue", "CredentialMasked", "Username" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RotateCredentialRequest), global::Privetec.ZenneRel.V1.RotateCredentialRequest.Parser, new[]{ "Actor", "VaultEntryId", "TriggeredBy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RotateCredentialResponse), global::Privetec.ZenneRel.V1.RotateCredentialResponse.Parser, new[]{ "Status", "CredentialMasked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RotateDekRequest), global::Privetec.ZenneRel.V1.RotateDekRequest.Parser, new[]{ "Actor", "VaultEntryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RotateDekResponse), global::Privetec.ZenneRel.V1.RotateDekResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetServiceAccountRequest), global::Privetec.ZenneRel.V1.GetServiceAccountRequest.Parser, new[]{ "Actor", "Role" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetServiceAccountResponse), global::Privetec.ZenneRel.V1.GetServiceAccountResponse.Parser, new[]{ "Status", "VaultEntryId", "DirectoryIdentifier", "CredentialValue", "DirectoryType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VerifyServiceAccountRequest), global::Privetec.ZenneRel.V1.VerifyServiceAccountRequest.Parser, new[]{ "Actor", "Role" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VerifyServiceAccountResponse), global::Privetec.ZenneRel.V1.VerifyServiceAccountResponse.Parser, new[]{ "Status", "Verified", "Detail", "VerifiedAt" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VaultHealthRequest), global::Privetec.ZenneRel.V1.VaultHealthRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.VaultHealthResponse), global::Privetec.ZenneRel.V1.VaultHealthResponse.Parser, new[]{ "Status", "KekLoaded", "DbReachable" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
