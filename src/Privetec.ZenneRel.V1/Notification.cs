/*
 * Defines three protobuf message classes for alert notifications. SendAlertRequest carries six
 * strings, SendAlertResponse carries an enum status and an int32 count, and ChannelConfig carries
 * four strings and a bool. Each class follows the same proto3 rule: an empty string, zero or false
 * is the default, and such a field is never written, hashed or merged. Writing goes from WriteTo
 * through the library to InternalWriteTo. Reading goes from Parser or MergeFrom(CodedInputStream)
 * through the library to InternalMergeFrom. CalculateSize has to agree byte for byte with
 * InternalWriteTo, and any tag the parser does not recognise is kept in _unknownFields so that it
 * is written out again.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Privetec.ZenneRel.V1 {

/// <summary>
/// Request message with six string fields numbered 1 to 6, all length-delimited on the wire. Every
/// field defaults to the empty string and is left out of the output while it is empty. The debugger
/// display shows the JSON text produced by ToString.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class SendAlertRequest : pb::IMessage<SendAlertRequest>
    , pb::IBufferMessage
{
  /// <summary>
  /// One parser is shared by every parse of this type. Its factory lambda builds a fresh, empty
  /// instance for each parse, so two parsed messages never share field state through the parser.
  /// </summary>
  private static readonly pb::MessageParser<SendAlertRequest> _parser = new pb::MessageParser<SendAlertRequest>(() => new SendAlertRequest());
  /// <summary>
  /// Stays null until the first unrecognised field is read or merged in. For that reason every use
  /// either checks for null or goes through an UnknownFieldSet helper that is handed the
  /// possibly-null set.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>Field number for the "tenant_id" field.</summary>
  public const int TenantIdFieldNumber = 1;
  /// <summary>
  /// Starts as the empty string rather than null, so the Length checks in hashing, writing and
  /// merging never meet a null. The setter below keeps that rule for later assignments.
  /// </summary>
  private string tenantId_ = "";
  /// <summary>Field number for the "alert_type" field.</summary>
  public const int AlertTypeFieldNumber = 2;
  private string alertType_ = "";
  /// <summary>Field number for the "severity" field.</summary>
  public const int SeverityFieldNumber = 3;
  private string severity_ = "";
  /// <summary>Field number for the "subject" field.</summary>
  public const int SubjectFieldNumber = 4;
  private string subject_ = "";
  /// <summary>Field number for the "body" field.</summary>
  public const int BodyFieldNumber = 5;
  private string body_ = "";
  /// <summary>Field number for the "source_node_id" field.</summary>
  public const int SourceNodeIdFieldNumber = 6;
  private string sourceNodeId_ = "";

  /// <summary>
  /// Gets the parser.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<SendAlertRequest> Parser { get { return _parser; } }

  /// <summary>Gets the descriptor for this message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up position 0 in the file descriptor's message list. SendAlertResponse and
    // ChannelConfig use positions 1 and 2, so reordering the messages in that descriptor means
    // changing these indexes too.
    get { return global::Privetec.ZenneRel.V1.NotificationReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    // Explicit interface member, so reflection code that reaches the message through IMessage gets
    // the same static descriptor.
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertRequest() {
  }

  /// <summary>
  /// Copies field by field. Sharing the string references is harmless because strings are
  /// immutable. The unknown-field set goes through UnknownFieldSet.Clone instead of sharing the
  /// reference.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertRequest(SendAlertRequest other) : this() {
    tenantId_ = other.tenantId_;
    alertType_ = other.alertType_;
    severity_ = other.severity_;
    subject_ = other.subject_;
    body_ = other.body_;
    sourceNodeId_ = other.sourceNodeId_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertRequest Clone() {
    // Delegates to the copy constructor, so a field added to the class must also be copied there
    // or clones will silently lose it.
    return new SendAlertRequest(this);
  }

  /// <summary>Field number for the "tenant_id" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string TenantId {
    get { return tenantId_; }
    set {
      // CheckNotNull throws ArgumentNullException on null. A caller clears a field by assigning
      // the empty string, which also drops it from the wire.
      tenantId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "alert_type" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string AlertType {
    get { return alertType_; }
    set {
      alertType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "severity" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Severity {
    get { return severity_; }
    set {
      severity_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "subject" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Subject {
    get { return subject_; }
    set {
      subject_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "body" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Body {
    get { return body_; }
    set {
      body_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "source_node_id" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string SourceNodeId {
    get { return sourceNodeId_; }
    set {
      sourceNodeId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    // The as cast turns an object of any other type into null, and the typed overload answers null
    // with false.
    return Equals(other as SendAlertRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(SendAlertRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Uses the string == operator, which is ordinal and case-sensitive. For example, a Severity of
    // "High" and one of "high" make two unequal requests.
    if (TenantId != other.TenantId) return false;
    if (AlertType != other.AlertType) return false;
    if (Severity != other.Severity) return false;
    if (Subject != other.Subject) return false;
    if (Body != other.Body) return false;
    if (SourceNodeId != other.SourceNodeId) return false;
    // Unknown fields count as well. Two requests with identical known fields are unequal if only
    // one of them carried an unrecognised field from the wire, while two null sets compare equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each non-empty field, skipping defaults as Equals
    // effectively does. String hashes in .NET can differ between processes, so this value should
    // not be stored or sent.
    int hash = 1;
    if (TenantId.Length != 0) hash ^= TenantId.GetHashCode();
    if (AlertType.Length != 0) hash ^= AlertType.GetHashCode();
    if (Severity.Length != 0) hash ^= Severity.GetHashCode();
    if (Subject.Length != 0) hash ^= Subject.GetHashCode();
    if (Body.Length != 0) hash ^= Body.GetHashCode();
    if (SourceNodeId.Length != 0) hash ^= SourceNodeId.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    // Renders the message as JSON text for diagnostics. The binary protobuf form comes only from
    // WriteTo.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands the stream to the library, which calls back into InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Fields are written in ascending field number and only when non-empty. Each tag is the field
    // number shifted left three bits, ORed with wire type 2 (length-delimited). Field 1 gives
    // 1<<3|2 = 10, and field 6 gives 6<<3|2 = 50.
    if (TenantId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(TenantId);
    }
    if (AlertType.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(AlertType);
    }
    if (Severity.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Severity);
    }
    if (Subject.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Subject);
    }
    if (Body.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(Body);
    }
    if (SourceNodeId.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(SourceNodeId);
    }
    // Unknown fields are written last, after all known ones. A message parsed and written again
    // keeps that data, though after the known fields rather than in its original position.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    // Must count exactly the bytes InternalWriteTo writes, using the same empty checks. Each
    // present string costs one tag byte plus ComputeStringSize, which is the length varint plus
    // the UTF-8 bytes. For example, TenantId "abc" costs 1 + (1 + 3) = 5 bytes.
    int size = 0;
    if (TenantId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(TenantId);
    }
    if (AlertType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AlertType);
    }
    if (Severity.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Severity);
    }
    if (Subject.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Subject);
    }
    if (Body.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Body);
    }
    if (SourceNodeId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceNodeId);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(SendAlertRequest other) {
    // A null source is a no-op, not an error.
    if (other == null) {
      return;
    }
    // Only non-empty source fields overwrite, so a merge can set a value but never clear one. A
    // Subject of "A" merged with a source whose Subject is "" stays "A".
    if (other.TenantId.Length != 0) {
      TenantId = other.TenantId;
    }
    if (other.AlertType.Length != 0) {
      AlertType = other.AlertType;
    }
    if (other.Severity.Length != 0) {
      Severity = other.Severity;
    }
    if (other.Subject.Length != 0) {
      Subject = other.Subject;
    }
    if (other.Body.Length != 0) {
      Body = other.Body;
    }
    if (other.SourceNodeId.Length != 0) {
      SourceNodeId = other.SourceNodeId;
    }
    // The source's unknown fields are added to this message's set, and the helper returns a set
    // even if this message had none before.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Goes through the library's raw reader, which calls InternalMergeFrom. Fields already set
    // keep their values unless the input carries them.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop. A field that appears more
    // than once is read each time, and the last value wins because each case simply assigns.
    while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not matched below is kept as an unknown field instead of failing the parse.
            // That includes a known field number arriving with a different wire type, such as
            // field 1 as a varint (tag 8).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // ReadString decodes UTF-8 and returns a string object, so the setter's null check
            // does not fire on parsed input.
            TenantId = input.ReadString();
            break;
          }
          case 18: {
            AlertType = input.ReadString();
            break;
          }
          case 26: {
            Severity = input.ReadString();
            break;
          }
          case 34: {
            Subject = input.ReadString();
            break;
          }
          case 42: {
            Body = input.ReadString();
            break;
          }
          case 50: {
            SourceNodeId = input.ReadString();
            break;
          }
        }
    }
  }
}

/// <summary>
/// Response message with an enum status in field 1 and an int32 count in field 2. Both are
/// varint-encoded and left out when zero.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class SendAlertResponse : pb::IMessage<SendAlertResponse>
    , pb::IBufferMessage
{
  private static readonly pb::MessageParser<SendAlertResponse> _parser = new pb::MessageParser<SendAlertResponse>(() => new SendAlertResponse());
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>Field number for the "status" field.</summary>
  public const int StatusFieldNumber = 1;
  /// <summary>
  /// Zero is the default. Because zero is never written, a response with status zero arrives with
  /// no status field and reads back as zero.
  /// </summary>
  private global::Privetec.ZenneRel.V1.ZenneRelStatus status_ = 0;
  /// <summary>Field number for the "channels_attempted" field.</summary>
  public const int ChannelsAttemptedFieldNumber = 2;
  /// <summary>
  /// Defaults to 0 like any int field, so on the wire a count of zero and a missing count look the
  /// same.
  /// </summary>
  private int channelsAttempted_;

  /// <summary>
  /// Gets the parser.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<SendAlertResponse> Parser { get { return _parser; } }

  /// <summary>Gets the descriptor for this message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Position 1 in the file descriptor's message list.
    get { return global::Privetec.ZenneRel.V1.NotificationReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertResponse(SendAlertResponse other) : this() {
    // Both fields are value types, so plain assignment copies them.
    status_ = other.status_;
    channelsAttempted_ = other.channelsAttempted_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public SendAlertResponse Clone() {
    return new SendAlertResponse(this);
  }

  /// <summary>Field number for the "status" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Privetec.ZenneRel.V1.ZenneRelStatus Status {
    get { return status_; }
    set {
      // No range check is made, so any int cast to ZenneRelStatus is accepted and stored.
      status_ = value;
    }
  }

  /// <summary>Field number for the "channels_attempted" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int ChannelsAttempted {
    get { return channelsAttempted_; }
    set {
      // Negative values are accepted. Encoded as an int32 varint, a negative number is
      // sign-extended and takes ten bytes on the wire.
      channelsAttempted_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as SendAlertResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(SendAlertResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // The enum compares by its underlying number, so two values this build does not name are equal
    // only when their numbers match.
    if (Status != other.Status) return false;
    if (ChannelsAttempted != other.ChannelsAttempted) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // A zero field is left out of the hash, just as it is left out of the output.
    if (Status != 0) hash ^= Status.GetHashCode();
    if (ChannelsAttempted != 0) hash ^= ChannelsAttempted.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Both tags use wire type 0 (varint). Field 1 gives 1<<3|0 = 8, and field 2 gives 2<<3|0 = 16.
    if (Status != 0) {
      output.WriteRawTag(8);
      output.WriteEnum((int) Status);
    }
    if (ChannelsAttempted != 0) {
      output.WriteRawTag(16);
      output.WriteInt32(ChannelsAttempted);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    // For example, Status 2 with ChannelsAttempted 3 costs (1 + 1) + (1 + 1) = 4 bytes.
    // ComputeEnumSize and ComputeInt32Size return the varint length, which is 10 for any negative
    // value.
    int size = 0;
    if (Status != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
    }
    if (ChannelsAttempted != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ChannelsAttempted);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(SendAlertResponse other) {
    if (other == null) {
      return;
    }
    // A zero in the source means unset and is skipped, so a merge can never reset Status or
    // ChannelsAttempted to zero.
    if (other.Status != 0) {
      Status = other.Status;
    }
    if (other.ChannelsAttempted != 0) {
      ChannelsAttempted = other.ChannelsAttempted;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Same loop shape as the request parser: it ends at tag 0 and the last occurrence of a
    // repeated field wins.
    while ((tag = input.ReadTag()) != 0) {
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          // The cast does not check the number against the declared ZenneRelStatus members. A
          // value this build does not name is still stored, and InternalWriteTo writes it back as
          // the same number.
          Status = (global::Privetec.ZenneRel.V1.ZenneRelStatus) input.ReadEnum();
          break;
        }
        case 16: {
          // A negative count written as a ten-byte varint reads back as the same negative int.
          ChannelsAttempted = input.ReadInt32();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Channel settings message with four strings in fields 1 to 4 and a bool in field 5. ConfigJson is
/// carried as an opaque string, and nothing in this class parses it or checks that it is JSON.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChannelConfig : pb::IMessage<ChannelConfig>
    , pb::IBufferMessage
{
  private static readonly pb::MessageParser<ChannelConfig> _parser = new pb::MessageParser<ChannelConfig>(() => new ChannelConfig());
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>Field number for the "channel_id" field.</summary>
  public const int ChannelIdFieldNumber = 1;
  private string channelId_ = "";
  /// <summary>Field number for the "channel_name" field.</summary>
  public const int ChannelNameFieldNumber = 2;
  private string channelName_ = "";
  /// <summary>Field number for the "channel_type" field.</summary>
  public const int ChannelTypeFieldNumber = 3;
  private string channelType_ = "";
  /// <summary>Field number for the "config_json" field.</summary>
  public const int ConfigJsonFieldNumber = 4;
  private string configJson_ = "";
  /// <summary>Field number for the "is_active" field.</summary>
  public const int IsActiveFieldNumber = 5;
  /// <summary>
  /// false is the default and is never written, so a reader cannot tell an inactive channel from
  /// one that left the field out.
  /// </summary>
  private bool isActive_;

  /// <summary>
  /// Gets the parser.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<ChannelConfig> Parser { get { return _parser; } }

  /// <summary>Gets the descriptor for this message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Position 2 in the file descriptor's message list.
    get { return global::Privetec.ZenneRel.V1.NotificationReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ChannelConfig() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ChannelConfig(ChannelConfig other) : this() {
    channelId_ = other.channelId_;
    channelName_ = other.channelName_;
    channelType_ = other.channelType_;
    configJson_ = other.configJson_;
    isActive_ = other.isActive_;
    // Like the other copy constructors, this gives the copy its own unknown-field set through
    // UnknownFieldSet.Clone.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ChannelConfig Clone() {
    return new ChannelConfig(this);
  }

  /// <summary>Field number for the "channel_id" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string ChannelId {
    get { return channelId_; }
    set {
      // Same null rule as the other string setters: an empty string clears the field, and null
      // throws.
      channelId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "channel_name" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string ChannelName {
    get { return channelName_; }
    set {
      channelName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "channel_type" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string ChannelType {
    get { return channelType_; }
    set {
      channelType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "config_json" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string ConfigJson {
    get { return configJson_; }
    set {
      configJson_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "is_active" field.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool IsActive {
    get { return isActive_; }
    set {
      isActive_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as ChannelConfig);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(ChannelConfig other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ChannelId != other.ChannelId) return false;
    if (ChannelName != other.ChannelName) return false;
    if (ChannelType != other.ChannelType) return false;
    // ConfigJson compares as raw text, so two configs holding the same JSON with different key
    // order or spacing are unequal.
    if (ConfigJson != other.ConfigJson) return false;
    if (IsActive != other.IsActive) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (ChannelId.Length != 0) hash ^= ChannelId.GetHashCode();
    if (ChannelName.Length != 0) hash ^= ChannelName.GetHashCode();
    if (ChannelType.Length != 0) hash ^= ChannelType.GetHashCode();
    if (ConfigJson.Length != 0) hash ^= ConfigJson.GetHashCode();
    // Only true adds to the hash, matching the write rule that leaves false out.
    if (IsActive != false) hash ^= IsActive.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (ChannelId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(ChannelId);
    }
    if (ChannelName.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(ChannelName);
    }
    if (ChannelType.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(ChannelType);
    }
    if (ConfigJson.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(ConfigJson);
    }
    // Field 5 as a varint gets tag 5<<3|0 = 40, and WriteBool writes the single byte 1 for true.
    if (IsActive != false) {
      output.WriteRawTag(40);
      output.WriteBool(IsActive);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (ChannelId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ChannelId);
    }
    if (ChannelName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ChannelName);
    }
    if (ChannelType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ChannelType);
    }
    if (ConfigJson.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ConfigJson);
    }
    if (IsActive != false) {
      // A bool costs one tag byte plus one value byte, so no size helper is needed. A config whose
      // only set field is IsActive true is 2 bytes long.
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(ChannelConfig other) {
    if (other == null) {
      return;
    }
    if (other.ChannelId.Length != 0) {
      ChannelId = other.ChannelId;
    }
    if (other.ChannelName.Length != 0) {
      ChannelName = other.ChannelName;
    }
    if (other.ChannelType.Length != 0) {
      ChannelType = other.ChannelType;
    }
    if (other.ConfigJson.Length != 0) {
      ConfigJson = other.ConfigJson;
    }
    // Because false is skipped, merging a source whose IsActive is false never turns an active
    // channel off. To deactivate a channel, assign IsActive directly.
    if (other.IsActive != false) {
      IsActive = other.IsActive;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Same loop as the other parsers: it ends at tag 0, stops at an end-group tag, and keeps
    // unrecognised tags as unknown fields.
    while ((tag = input.ReadTag()) != 0) {
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          ChannelId = input.ReadString();
          break;
        }
        case 18: {
          ChannelName = input.ReadString();
          break;
        }
        case 26: {
          ChannelType = input.ReadString();
          break;
        }
        case 34: {
          ConfigJson = input.ReadString();
          break;
        }
        case 40: {
          // ReadBool treats any non-zero varint as true, so a sender writing 2 still yields true.
          IsActive = input.ReadBool();
          break;
        }
      }
    }
  }
}

}

#endregion
