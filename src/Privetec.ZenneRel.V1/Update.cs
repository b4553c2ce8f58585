/*
 * Holds the binary protocol-buffer message that asks for an update package to be checked, plus a
 * static holder that builds the schema descriptor for it and twelve related message types and one
 * enum. The holder's static constructor turns an embedded serialized schema into a FileDescriptor,
 * and each message's Descriptor property indexes into that shared descriptor. A message moves
 * through the standard cycle: a Parser creates an empty instance, InternalMergeFrom fills it from
 * tagged wire fields, and CalculateSize and InternalWriteTo emit only fields that differ from
 * their defaults. Unrecognised fields are kept in a shared unknown-field set so they survive a
 * read-then-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  /// <summary>Holder for reflection information generated from update.proto</summary>
  public static class UpdateReflection {

    #region Descriptor
    /// <summary>File descriptor for update.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set once by the static constructor and never reassigned, so every message type in this
    /// namespace shares one descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs before the first access to Descriptor, so any message Descriptor lookup forces the
    /// schema to be built exactly once.
    /// </summary>
    static UpdateReflection() {
      // The joined Base64 text decodes to the serialized schema bytes; splitting it into short
      // literals keeps the source lines short and does not change the decoded result.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgx1cGRhdGUucHJvdG8SE3JhdmVucGh5cmUucnBwYW0udjEaH2dvb2dsZS9w",
            "cm90b2J1Zi90aW1lc3RhbXAucHJvdG8aDGNvbW1vbi5wcm90byJ7ChZWYWxp",
            "ZGF0ZVBhY2thZ2VSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHly",
            "ZS5ycHBhbS52MS5BY3RvckNvbnRleHQSFQoNcGFja2FnZV9ieXRlcxgCIAEo",
            "DBIYChBwYWNrYWdlX2ZpbGVuYW1lGAMgASgJIqwBChdWYWxpZGF0ZVBhY2th",
            "Z2VSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFt",
            "LnYxLlJwUGFtU3RhdHVzEhcKD3NpZ25hdHVyZV92YWxpZBgCIAEoCBIXCg9j",
            "aGVja3N1bXNfdmFsaWQYAyABKAgSFwoPcGFja2FnZV92ZXJzaW9uGAQgASgJ",
            "EhQKDGVycm9yX2RldGFpbBgFIAEoCSJ3ChJBcHBseVVwZGF0ZVJlcXVlc3QS",
            "MAoFYWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29u",
            "dGV4dBIVCg1wYWNrYWdlX2J5dGVzGAIgASgMEhgKEHBhY2thZ2VfZmlsZW5h",
            "bWUYAyABKAkinAEKE0FwcGx5VXBkYXRlUmVzcG9uc2USMAoGc3RhdHVzGAEg",
            "ASgOMiAucmF2ZW5waHlyZS5ycHBhbS52MS5ScFBhbVN0YXR1cxIZChF1cGRh",
            "dGVfaGlzdG9yeV9pZBgCIAEoCRI4Cg11cGRhdGVfc3RhdHVzGAMgASgOMiEu",
            "cmF2ZW5waHlyZS5ycHBhbS52MS5VcGRhdGVTdGF0dXMiZAoVUm9sbGJhY2tV",
            "cGRhdGVSZXF1ZXN0EjAKBWFjdG9yGAEgASgLMiEucmF2ZW5waHlyZS5ycHBh",
            "bS52MS5BY3RvckNvbnRleHQSGQoRdXBkYXRlX2hpc3RvcnlfaWQYAiABKAki",
            "SgoWUm9sbGJhY2tVcGRhdGVSZXNwb25zZRIwCgZzdGF0dXMYASABKA4yIC5y",
            "YXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFtU3RhdHVzIvsBChJVcGRhdGVIaXN0",
            "b3J5RW50cnkSGQoRdXBkYXRlX2hpc3RvcnlfaWQYASABKAkSFwoPcGFja2Fn",
            "ZV92ZXJzaW9uGAIgASgJEjEKBnN0YXR1cxgDIAEoDjIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuVXBkYXRlU3RhdHVzEjAKDGluaXRpYXRlZF9hdBgEIAEoCzIa",
            "Lmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASMAoMY29tcGxldGVkX2F0GAUg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIaChJyb2xsYmFja190",
            "cmlnZ2VyZWQYBiABKAgiewoXR2V0VXBkYXRlSGlzdG9yeVJlcXVlc3QSMAoF",
            "YWN0b3IYASABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLkFjdG9yQ29udGV4",
            "dBIuCgRwYWdlGAIgASgLMiAucmF2ZW5waHlyZS5ycHBhbS52MS5QYWdlUmVx",
            "dWVzdCK3AQoYR2V0VXBkYXRlSGlzdG9yeVJlc3BvbnNlEjAKBnN0YXR1cxgB",
            "IAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0dXMSOAoHZW50",
            "cmllcxgCIAMoCzInLnJhdmVucGh5cmUucnBwYW0udjEuVXBkYXRlSGlzdG9y",
            "eUVudHJ5Ei8KBHBhZ2UYAyABKAsyIS5yYXZlbnBoeXJlLnJwcGFtLnYxLlBh",
            "Z2VSZXNwb25zZSIzChZHZXRVcGRhdGVTdGF0dXNSZXF1ZXN0EhkKEXVwZGF0",
            "ZV9oaXN0b3J5X2lkGAEgASgJIpsBChdHZXRVcGRhdGVTdGF0dXNSZXNwb25z",
            "ZRIwCgZzdGF0dXMYASABKA4yIC5yYXZlbnBoeXJlLnJwcGFtLnYxLlJwUGFt",
            "U3RhdHVzEjgKDXVwZGF0ZV9zdGF0dXMYAiABKA4yIS5yYXZlbnBoeXJlLnJw",
            "cGFtLnYxLlVwZGF0ZVN0YXR1cxIUCgxjdXJyZW50X3N0ZXAYAyABKAkiRAoQ",
            "UHJlZmxpZ2h0UmVxdWVzdBIwCgVhY3RvchgBIAEoCzIhLnJhdmVucGh5cmUu",
            "cnBwYW0udjEuQWN0b3JDb250ZXh0ImUKEVByZWZsaWdodFJlc3BvbnNlEjAK",
            "BnN0YXR1cxgBIAEoDjIgLnJhdmVucGh5cmUucnBwYW0udjEuUnBQYW1TdGF0",
            "dXMSDgoGcGFzc2VkGAIgASgIEg4KBmRldGFpbBgDIAEoCSqgAQoMVXBkYXRl",
            "U3RhdHVzEh0KGVVQREFURV9TVEFUVVNfVU5TUEVDSUZJRUQQABIdChlVUERB",
            "VEVfU1RBVFVTX0lOX1BST0dSRVNTEAESGQoVVVBEQVRFX1NUQVRVU19TVUND",
            "RVNTEAISHQoZVVBEQVRFX1NUQVRVU19ST0xMRURfQkFDSxADEhgKFFVQREFU",
            "RV9TVEFUVVNfRkFJTEVEEAQyjgUKDVVwZGF0ZVNlcnZpY2USbAoPVmFsaWRh",
            "dGVQYWNrYWdlEisucmF2ZW5waHlyZS5ycHBhbS52MS5WYWxpZGF0ZVBhY2th",
            "Z2VSZXF1ZXN0GiwucmF2ZW5waHlyZS5ycHBhbS52MS5WYWxpZGF0ZVBhY2th",
            "Z2VSZXNwb25zZRJgCgtBcHBseVVwZGF0ZRInLnJhdmVucGh5cmUucnBwYW0u",
            "djEuQXBwbHlVcGRhdGVSZXF1ZXN0GigucmF2ZW5waHlyZS5ycHBhbS52MS5B",
            "cHBseVVwZGF0ZVJlc3BvbnNlEmkKDlJvbGxiYWNrVXBkYXRlEioucmF2ZW5w",
            "aHlyZS5ycHBhbS52MS5Sb2xsYmFja1VwZGF0ZVJlcXVlc3QaKy5yYXZlbnBo",
            "eXJlLnJwcGFtLnYxLlJvbGxiYWNrVXBkYXRlUmVzcG9uc2USbwoQR2V0VXBk",
            "YXRlSGlzdG9yeRIsLnJhdmVucGh5cmUucnBwYW0udjEuR2V0VXBkYXRlSGlz",
            "dG9yeVJlcXVlc3QaLS5yYXZlbnBoeXJlLnJwcGFtLnYxLkdldFVwZGF0ZUhp",
            "c3RvcnlSZXNwb25zZRJsCg9HZXRVcGRhdGVTdGF0dXMSKy5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkdldFVwZGF0ZVN0YXR1c1JlcXVlc3QaLC5yYXZlbnBoeXJl",
            "LnJwcGFtLnYxLkdldFVwZGF0ZVN0YXR1c1Jlc3BvbnNlEmMKElJ1blByZWZs",
            "aWdodENoZWNrcxIlLnJhdmVucGh5cmUucnBwYW0udjEuUHJlZmxpZ2h0UmVx",
            "dWVzdBomLnJhdmVucGh5cmUucnBwYW0udjEuUHJlZmxpZ2h0UmVzcG9uc2VC",
            "FqoCE1JhdmVucGh5cmUuUnBQYW0uVjFiBnByb3RvMw=="));
      // Builds the descriptor with two dependency descriptors, one enum and thirteen message
      // entries; each entry pairs a CLR type with its parser and its property names, and those
      // names must follow the field order of the matching schema message, or reflection maps
      // properties to the wrong fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Privetec.ZenneRel.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Privetec.ZenneRel.V1.UpdateStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ValidatePackageRequest), global::Privetec.ZenneRel.V1.ValidatePackageRequest.Parser, new[]{ "Actor", "PackageBytes", "PackageFilename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ValidatePackageResponse), global::Privetec.ZenneRel.V1.ValidatePackageResponse.Parser, new[]{ "Status", "SignatureValid", "ChecksumsValid", "PackageVersion", "ErrorDetail" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ApplyUpdateRequest), global::Privetec.ZenneRel.V1.ApplyUpdateRequest.Parser, new[]{ "Actor", "PackageBytes", "PackageFilename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.ApplyUpdateResponse), global::Privetec.ZenneRel.V1.ApplyUpdateResponse.Parser, new[]{ "Status", "UpdateHistoryId", "UpdateStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RollbackUpdateRequest), global::Privetec.ZenneRel.V1.RollbackUpdateRequest.Parser, new[]{ "Actor", "UpdateHistoryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.RollbackUpdateResponse), global::Privetec.ZenneRel.V1.RollbackUpdateResponse.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.UpdateHistoryEntry), global::Privetec.ZenneRel.V1.UpdateHistoryEntry.Parser, new[]{ "UpdateHistoryId", "PackageVersion", "Status", "InitiatedAt", "CompletedAt", "RollbackTriggered" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetUpdateHistoryRequest), global::Privetec.ZenneRel.V1.GetUpdateHistoryRequest.Parser, new[]{ "Actor", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetUpdateHistoryResponse), global::Privetec.ZenneRel.V1.GetUpdateHistoryResponse.Parser, new[]{ "Status", "Entries", "Page" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetUpdateStatusRequest), global::Privetec.ZenneRel.V1.GetUpdateStatusRequest.Parser, new[]{ "UpdateHistoryId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.GetUpdateStatusResponse), global::Privetec.ZenneRel.V1.GetUpdateStatusResponse.Parser, new[]{ "Status", "UpdateStatus", "CurrentStep" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PreflightRequest), global::Privetec.ZenneRel.V1.PreflightRequest.Parser, new[]{ "Actor" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Privetec.ZenneRel.V1.PreflightResponse), global::Privetec.ZenneRel.V1.PreflightResponse.Parser, new[]{ "Status", "Passed", "Detail" }, null, null, null, null)
          }));
    }
    #endregion

  }
#region Messages
/// <summary>
/// The debugger shows ToString(), which yields the diagnostic JSON form without quotes.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ValidatePackageRequest : pb::IMessage<ValidatePackageRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// One parser per type is shared by all callers; its factory lambda supplies the empty instance
  /// that parsing fills.
  /// </summary>
  private static readonly pb::MessageParser<ValidatePackageRequest> _parser = new pb::MessageParser<ValidatePackageRequest>(() => new ValidatePackageRequest());
  /// <summary>
  /// Stays null until a field with an unrecognised tag is read, so messages with no unknown fields
  /// carry no extra set.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<global::Privetec.ZenneRel.V1.ValidatePackageRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
      // Index 0 works because this type is the first entry in the message list given to
      // FromGeneratedCode; reordering that list would break this lookup.
      get { return global::Privetec.ZenneRel.V1.UpdateReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
  }

  /// <summary>Field number for the "actor" field.</summary>
  public const int ActorFieldNumber = 1;
  /// <summary>
  /// Null means the field is absent; it is not serialized and does not affect the hash.
  /// </summary>
  private global::Privetec.ZenneRel.V1.ActorContext actor_;

  /// <summary>Field number for the "package_bytes" field.</summary>
  public const int PackageBytesFieldNumber = 2;
  /// <summary>
  /// Defaults to the empty ByteString rather than null, so the Length checks below never hit a null
  /// reference.
  /// </summary>
  private pb::ByteString packageBytes_ = pb::ByteString.Empty;

  /// <summary>Field number for the "package_filename" field.</summary>
  public const int PackageFilenameFieldNumber = 3;
  /// <summary>
  /// Empty string is the default and counts as not set for writing, sizing and merging.
  /// </summary>
  private string packageFilename_ = "";

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ValidatePackageRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ValidatePackageRequest(ValidatePackageRequest other) : this() {
    // The actor is deep-cloned so that editing the copy's nested message cannot change the source.
    actor_ = other.actor_ != null ? other.actor_.Clone() : null;
    // ByteString is immutable, so sharing the same instance between copies is enough.
    packageBytes_ = other.packageBytes_;
    packageFilename_ = other.packageFilename_;
    // Clones the unknown-field set too, so the copy writes the same unrecognised data as the
    // original.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ValidatePackageRequest Clone() {
    return new ValidatePackageRequest(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Privetec.ZenneRel.V1.ActorContext Actor {
    get { return actor_; }
    set {
      // No null check here, unlike the other setters, because null is how an absent nested message
      // is represented.
      actor_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pb::ByteString PackageBytes {
    get { return packageBytes_; }
    set {
      // Rejects null with an ArgumentNullException; use ByteString.Empty to clear the field.
      packageBytes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string PackageFilename {
    get { return packageFilename_; }
    set {
      // Rejects null; assign an empty string to clear the field.
      packageFilename_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as ValidatePackageRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(ValidatePackageRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two null actors as equal and otherwise compares the nested messages
    // field by field.
    if (!object.Equals(Actor, other.Actor)) return false;
    // ByteString's inequality operator compares contents, so two separately built buffers with the
    // same bytes count as equal.
    if (PackageBytes != other.PackageBytes) return false;
    if (PackageFilename != other.PackageFilename) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only the fields that are set, so an empty message hashes to 1 and
    // equal messages give equal hashes.
    int hash = 1;
    if (actor_ != null) hash ^= Actor.GetHashCode();
    if (PackageBytes.Length != 0) hash ^= PackageBytes.GetHashCode();
    if (PackageFilename.Length != 0) hash ^= PackageFilename.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Forwards to the buffer-based writer through IBufferMessage, so InternalWriteTo holds the
    // real field order.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (actor_ != null) {
      // Tag 10 is field 1 with wire type 2 (1 << 3 | 2), the length-delimited form used for nested
      // messages.
      output.WriteRawTag(10);
      output.WriteMessage(Actor);
    }
    if (PackageBytes.Length != 0) {
      // Tag 18 is field 2, length-delimited (2 << 3 | 2 = 18); WriteBytes writes the length prefix
      // and then the raw bytes.
      output.WriteRawTag(18);
      output.WriteBytes(PackageBytes);
    }
    if (PackageFilename.Length != 0) {
      // Tag 26 is field 3, length-delimited (3 << 3 | 2 = 26); the string is written as UTF-8
      // after its byte length.
      output.WriteRawTag(26);
      output.WriteString(PackageFilename);
    }
    // Unknown fields are appended after the known ones, so data from newer schema fields is passed
    // on unchanged.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (actor_ != null) {
      // Each tag number here is below 128 and fits in one varint byte, hence the 1; the compute
      // helpers add the length prefix and body, so a 300-byte package gives 1 + 2 + 300 = 303.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Actor);
    }
    if (PackageBytes.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(PackageBytes);
    }
    if (PackageFilename.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PackageFilename);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(ValidatePackageRequest other) {
    // A null source is treated as a no-op instead of an error.
    if (other == null) {
      return;
    }
    // The nested actor is merged field by field rather than replaced, and one is created first
    // when this message has none.
    if (other.actor_ != null) {
      if (actor_ == null) {
        Actor = new global::Privetec.ZenneRel.V1.ActorContext();
      }
      Actor.MergeFrom(other.Actor);
    }
    // Only a non-empty source value overwrites, so merging can never clear a field; merging a
    // message with empty bytes keeps the current package bytes.
    if (other.PackageBytes.Length != 0) {
      PackageBytes = other.PackageBytes;
    }
    if (other.PackageFilename.Length != 0) {
      PackageFilename = other.PackageFilename;
    }
    // Combines both unknown-field sets; the helper also copes with either side being null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Forwards to InternalMergeFrom through the parse context; fields already set stay unless the
    // input carries them again.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group; returning here hands control back to an enclosing
      // group reader.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not listed below, including known field numbers sent with an unexpected wire
            // type, is kept as an unknown field instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If field 1 appears more than once, each occurrence merges into the same Actor instead
          // of replacing it, matching protobuf rules for repeated nested messages.
          case 10: {
            if (actor_ == null) {
              Actor = new global::Privetec.ZenneRel.V1.ActorContext();
            }
            input.ReadMessage(Actor);
            break;
          }
          case 18: {
            // A repeated occurrence of field 2 replaces the earlier value, so the last one in the
            // input wins.
            PackageBytes = input.ReadBytes();
            break;
          }
          case 26: {
            // ReadString decodes UTF-8; as with the bytes field, the last occurrence wins.
            PackageFilename = input.ReadString();
            break;
          }
      }
    }
  }
}
#endregion Messages

}
#pragma warning restore 1591, 0612, 3021, 8981
#endregion Designer generated code
