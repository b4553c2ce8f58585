/*
 * Names the multi-factor method kinds a protobuf message can carry, TOTP, FIDO2 and backup codes,
 * as the integers 1 to 3, with 0 left for an unset field.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum MfaMethodType {
    [pbr::OriginalName("MFA_METHOD_TYPE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("MFA_METHOD_TOTP")] MfaMethodTotp = 1,
    [pbr::OriginalName("MFA_METHOD_FIDO2")] MfaMethodFido2 = 2,
    [pbr::OriginalName("MFA_METHOD_BACKUP_CODES")] MfaMethodBackupCodes = 3,
  }

  #endregion

}

#endregion Designer generated code
