/*
 * Defines three wire messages for a login flow: a request carrying a tenant, a pre-authentication
 * token, an entered code and a chosen method; a response carrying a status, a session token and
 * error text; and a request that checks a session token within a tenant. All three follow the same
 * pattern. String properties reject null and default to empty, and a field at its default (empty
 * string or zero status) is skipped when writing, sizing, hashing and merging. Writing runs from
 * WriteTo into InternalWriteTo, CalculateSize mirrors it byte for byte, and parsing runs through
 * Parser or MergeFrom(CodedInputStream) into InternalMergeFrom. Unrecognized tags are kept so they
 * survive a parse-and-write round trip.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using System;
using System.Diagnostics;

namespace Privetec.ZenneRel.V1
{
    // Request: completes a multi-factor login
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class CompleteMfaRequest : IMessage<CompleteMfaRequest>, IMessage, IEquatable<CompleteMfaRequest>, IDeepCloneable<CompleteMfaRequest>, IBufferMessage
    {
        /// <summary>
        /// One parser is shared by every caller; its factory makes a fresh empty message that
        /// parsing then fills through InternalMergeFrom.
        /// </summary>
        private static readonly MessageParser<CompleteMfaRequest> _parser = new MessageParser<CompleteMfaRequest>(() => new CompleteMfaRequest());
        /// <summary>
        /// Stays null until a field with an unrecognized tag is read; hashing, sizing and writing
        /// skip it while it is null.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// Each tag used below is the field number times 8 plus wire type 2, which marks a
        /// length-delimited string: field 1 gives 10, field 2 gives 18, field 3 gives 26 and field
        /// 4 gives 34.
        /// </summary>
        public const int TenantIdFieldNumber = 1;
        public const int PreAuthTokenFieldNumber = 2;
        public const int MfaCodeFieldNumber = 3;
        public const int MfaMethodIdFieldNumber = 4;

        /// <summary>
        /// Empty string is the unset state, and the setters reject null, so code reading these
        /// fields can use Length without a null check.
        /// </summary>
        private string tenantId_ = "";
        private string preAuthToken_ = "";
        private string mfaCode_ = "";
        private string mfaMethodId_ = "";

        public static MessageParser<CompleteMfaRequest> Parser => _parser;

        /// <summary>
        /// Index 2 picks this message's entry from the file descriptor's message list, so it has to
        /// match the message's position in the schema.
        /// </summary>
        public static MessageDescriptor Descriptor => AuthReflection.Descriptor.MessageTypes[2];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public CompleteMfaRequest()
        {
        }

        /// <summary>
        /// Strings are immutable, so copying the references is enough. The unknown-field set is
        /// cloned so that the copy and the original can change independently.
        /// </summary>
        public CompleteMfaRequest(CompleteMfaRequest other) : this()
        {
            tenantId_ = other.tenantId_;
            preAuthToken_ = other.preAuthToken_;
            mfaCode_ = other.mfaCode_;
            mfaMethodId_ = other.mfaMethodId_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        /// <summary>
        /// Deep copy through the copy constructor above.
        /// </summary>
        public CompleteMfaRequest Clone() => new CompleteMfaRequest(this);

        // 1. Context & Routing Info
        public string TenantId
        {
            get => tenantId_;
            // CheckNotNull throws on null, so callers clear a field by assigning "" instead.
            set => tenantId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        // 2. The pre-authentication token
        public string PreAuthToken
        {
            get => preAuthToken_;
            set => preAuthToken_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        // 3. The MFA code entered by the user
        public string MfaCode
        {
            get => mfaCode_;
            set => mfaCode_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        // 4. The selected authenticator method
        public string MfaMethodId
        {
            get => mfaMethodId_;
            set => mfaMethodId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        public override bool Equals(object other) => Equals(other as CompleteMfaRequest);

        /// <summary>
        /// Compares the strings ordinally one field at a time and stops at the first difference;
        /// unknown fields are compared last through the static object.Equals.
        /// </summary>
        public bool Equals(CompleteMfaRequest other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (TenantId != other.TenantId) return false;
            if (PreAuthToken != other.PreAuthToken) return false;
            if (MfaCode != other.MfaCode) return false;
            if (MfaMethodId != other.MfaMethodId) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            // Starts at 1 and XORs in only non-empty fields, so a message with every field empty
            // and no unknown fields hashes to 1. Equal messages hash alike because the same fields
            // are tested as in Equals.
            int hash = 1;
            if (TenantId.Length != 0) hash ^= TenantId.GetHashCode();
            if (PreAuthToken.Length != 0) hash ^= PreAuthToken.GetHashCode();
            if (MfaCode.Length != 0) hash ^= MfaCode.GetHashCode();
            if (MfaMethodId.Length != 0) hash ^= MfaMethodId.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        /// <summary>
        /// Fields go out in ascending field-number order, each as its tag followed by a
        /// length-prefixed UTF-8 string. Empty fields are left out entirely, and a reader treats an
        /// absent field as empty. Unknown fields are written last.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (TenantId.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(TenantId);
            }
            if (PreAuthToken.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(PreAuthToken);
            }
            if (MfaCode.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(MfaCode);
            }
            if (MfaMethodId.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(MfaMethodId);
            }
            _unknownFields?.WriteTo(ref output);
        }

        /// <summary>
        /// Has to match InternalWriteTo exactly. Each present field adds one tag byte, since every
        /// tag here is below 128, plus the length prefix and the string bytes. For example,
        /// TenantId "abc" adds 1 + (1 + 3) = 5.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            if (TenantId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(TenantId);
            if (PreAuthToken.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(PreAuthToken);
            if (MfaCode.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(MfaCode);
            if (MfaMethodId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(MfaMethodId);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        /// <summary>
        /// Non-empty fields of other overwrite the current values, but empty ones leave them as
        /// they are, so a merge can set a field but cannot clear it. A null argument changes
        /// nothing.
        /// </summary>
        public void MergeFrom(CompleteMfaRequest other)
        {
            if (other == null) return;
            if (other.TenantId.Length != 0) TenantId = other.TenantId;
            if (other.PreAuthToken.Length != 0) PreAuthToken = other.PreAuthToken;
            if (other.MfaCode.Length != 0) MfaCode = other.MfaCode;
            if (other.MfaMethodId.Length != 0) MfaMethodId = other.MfaMethodId;
            // Unknown fields from both messages are combined rather than replaced.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        /// <summary>
        /// Reads tags until ReadTag returns 0 at the end of input. If a tag repeats, the later
        /// value overwrites the earlier one, so the last occurrence wins.
        /// </summary>
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group; returning here lets this message be read
                // as a group's body and leaves the end marker for the caller to check.
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 10:
                        TenantId = input.ReadString();
                        break;
                    case 18:
                        PreAuthToken = input.ReadString();
                        break;
                    case 26:
                        MfaCode = input.ReadString();
                        break;
                    case 34:
                        MfaMethodId = input.ReadString();
                        break;
                    default:
                        // Any other tag is kept here rather than rejected, including a known field
                        // number that arrives with a different wire type, because the case labels
                        // above match whole tags.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    // Response: result of the multi-factor login
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class CompleteMfaResponse : IMessage<CompleteMfaResponse>, IMessage, IEquatable<CompleteMfaResponse>, IDeepCloneable<CompleteMfaResponse>, IBufferMessage
    {
        /// <summary>
        /// Parser shared by every caller; it builds an empty response for InternalMergeFrom to
        /// fill.
        /// </summary>
        private static readonly MessageParser<CompleteMfaResponse> _parser = new MessageParser<CompleteMfaResponse>(() => new CompleteMfaResponse());
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// Status is a varint field, wire type 0, so its tag is 1 * 8 + 0 = 8. The two strings use
        /// the length-delimited tags 18 and 26.
        /// </summary>
        public const int StatusFieldNumber = 1;
        public const int SessionTokenFieldNumber = 2;
        public const int ErrorDetailFieldNumber = 3;

        /// <summary>
        /// The unset status is default(ZenneRelStatus), the zero value, which is never written.
        /// </summary>
        private ZenneRelStatus status_;
        private string sessionToken_ = "";
        private string errorDetail_ = "";

        public static MessageParser<CompleteMfaResponse> Parser => _parser;

        /// <summary>
        /// Index 3 picks this message's entry from the same descriptor list the request uses.
        /// </summary>
        public static MessageDescriptor Descriptor => AuthReflection.Descriptor.MessageTypes[3];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public CompleteMfaResponse()
        {
        }

        public CompleteMfaResponse(CompleteMfaResponse other) : this()
        {
            status_ = other.status_;
            sessionToken_ = other.sessionToken_;
            errorDetail_ = other.errorDetail_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public CompleteMfaResponse Clone() => new CompleteMfaResponse(this);

        // Status of the operation
        public ZenneRelStatus Status
        {
            get => status_;
            // No null check is needed because the type is an enum; any integer cast to
            // ZenneRelStatus is accepted and stored.
            set => status_ = value;
        }

        // The session token issued after MFA passes
        public string SessionToken
        {
            get => sessionToken_;
            set => sessionToken_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        // Error Message
        public string ErrorDetail
        {
            get => errorDetail_;
            set => errorDetail_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        public override bool Equals(object other) => Equals(other as CompleteMfaResponse);

        public bool Equals(CompleteMfaResponse other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            // Enums compare by their numeric value, so an undeclared number still compares equal
            // to itself.
            if (Status != other.Status) return false;
            if (SessionToken != other.SessionToken) return false;
            if (ErrorDetail != other.ErrorDetail) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            int hash = 1;
            // A zero status is skipped like an empty string, which keeps the hash consistent with
            // a message whose status was never set.
            if (Status != default(ZenneRelStatus)) hash ^= Status.GetHashCode();
            if (SessionToken.Length != 0) hash ^= SessionToken.GetHashCode();
            if (ErrorDetail.Length != 0) hash ^= ErrorDetail.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // A zero status is left out of the output, so a reader sees it as unset.
            if (Status != default(ZenneRelStatus))
            {
                output.WriteRawTag(8);
                output.WriteEnum((int)Status);
            }
            if (SessionToken.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(SessionToken);
            }
            if (ErrorDetail.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ErrorDetail);
            }
            _unknownFields?.WriteTo(ref output);
        }

        public int CalculateSize()
        {
            int size = 0;
            // The enum is sized as an int32 varint, so a small positive value takes one byte,
            // while a negative value is sign-extended and takes ten.
            if (Status != default(ZenneRelStatus)) size += 1 + CodedOutputStream.ComputeEnumSize((int)Status);
            if (SessionToken.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(SessionToken);
            if (ErrorDetail.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ErrorDetail);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        public void MergeFrom(CompleteMfaResponse other)
        {
            if (other == null) return;
            // As with the strings, merging cannot reset Status back to zero once it is set.
            if (other.Status != default(ZenneRelStatus)) Status = other.Status;
            if (other.SessionToken.Length != 0) SessionToken = other.SessionToken;
            if (other.ErrorDetail.Length != 0) ErrorDetail = other.ErrorDetail;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // An end-group tag stops the read here, as in the request.
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 8:
                        // The number is cast without checking, so a value outside the declared
                        // ZenneRelStatus members is still stored and written back unchanged.
                        Status = (ZenneRelStatus)input.ReadEnum();
                        break;
                    case 18:
                        SessionToken = input.ReadString();
                        break;
                    case 26:
                        ErrorDetail = input.ReadString();
                        break;
                    default:
                        // Unrecognized tags are preserved and written back later by
                        // InternalWriteTo.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    // Request: checks that a session token is still valid
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ValidateSessionRequest : IMessage<ValidateSessionRequest>, IMessage, IEquatable<ValidateSessionRequest>, IDeepCloneable<ValidateSessionRequest>, IBufferMessage
    {
        /// <summary>
        /// Parser shared by every caller for this message type.
        /// </summary>
        private static readonly MessageParser<ValidateSessionRequest> _parser = new MessageParser<ValidateSessionRequest>(() => new ValidateSessionRequest());
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// The session token is field 1 (tag 10) and the tenant ID is field 2 (tag 18), the reverse
        /// of the tenant's position in the MFA request.
        /// </summary>
        public const int SessionTokenFieldNumber = 1;
        public const int TenantIdFieldNumber = 2;

        private string sessionToken_ = "";
        private string tenantId_ = "";

        public static MessageParser<ValidateSessionRequest> Parser => _parser;

        /// <summary>
        /// Index 4 picks this message's entry from the descriptor's message list.
        /// </summary>
        public static MessageDescriptor Descriptor => AuthReflection.Descriptor.MessageTypes[4];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public ValidateSessionRequest()
        {
        }

        /// <summary>
        /// The strings are shared and the unknown fields are cloned, as in the other copy
        /// constructors.
        /// </summary>
        public ValidateSessionRequest(ValidateSessionRequest other) : this()
        {
            sessionToken_ = other.sessionToken_;
            tenantId_ = other.tenantId_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public ValidateSessionRequest Clone() => new ValidateSessionRequest(this);

        // Session token to validate
        public string SessionToken
        {
            get => sessionToken_;
            // Null is rejected; "" means the token is unset.
            set => sessionToken_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        // Client Tenant ID
        public string TenantId
        {
            get => tenantId_;
            set => tenantId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        public override bool Equals(object other) => Equals(other as ValidateSessionRequest);

        /// <summary>
        /// Ordinal comparison of both strings, then the unknown fields.
        /// </summary>
        public bool Equals(ValidateSessionRequest other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (SessionToken != other.SessionToken) return false;
            if (TenantId != other.TenantId) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            // XOR of the non-empty fields starting from 1; an empty request hashes to 1.
            int hash = 1;
            if (SessionToken.Length != 0) hash ^= SessionToken.GetHashCode();
            if (TenantId.Length != 0) hash ^= TenantId.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        /// <summary>
        /// Writes the session token first, then the tenant ID, each only if non-empty, followed by
        /// any unknown fields.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (SessionToken.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(SessionToken);
            }
            if (TenantId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(TenantId);
            }
            _unknownFields?.WriteTo(ref output);
        }

        /// <summary>
        /// Each present string adds one tag byte plus its length prefix and bytes, matching what
        /// InternalWriteTo emits.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            if (SessionToken.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(SessionToken);
            if (TenantId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(TenantId);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        /// <summary>
        /// Only non-empty fields from other are copied, so an empty token in other keeps the
        /// current one.
        /// </summary>
        public void MergeFrom(ValidateSessionRequest other)
        {
            if (other == null) return;
            if (other.SessionToken.Length != 0) SessionToken = other.SessionToken;
            if (other.TenantId.Length != 0) TenantId = other.TenantId;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // Stops at an end-group tag without consuming more input.
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 10:
                        SessionToken = input.ReadString();
                        break;
                    case 18:
                        TenantId = input.ReadString();
                        break;
                    default:
                        // Other tags are preserved rather than rejected, so fields added later
                        // survive a round trip through this type.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
