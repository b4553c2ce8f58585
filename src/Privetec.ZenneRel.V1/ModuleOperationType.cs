/*
 * Enumerates the operations a module can be asked to perform, as protobuf enum values whose
 * OriginalName strings keep the MODULE_OP_ prefix used for JSON and reflection.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum ModuleOperationType {
    /// <summary>
    /// The zero member keeps the prefix in its C# name, so code that checks for an unset operation
    /// must use ModuleOpUnspecified, not Unspecified.
    /// </summary>
    [pbr::OriginalName("MODULE_OP_UNSPECIFIED")] ModuleOpUnspecified = 0,
    [pbr::OriginalName("MODULE_OP_GRANT_ACCESS")] ModuleOpGrantAccess = 1,
    [pbr::OriginalName("MODULE_OP_REVOKE_ACCESS")] ModuleOpRevokeAccess = 2,
    [pbr::OriginalName("MODULE_OP_LOOKUP_USER")] ModuleOpLookupUser = 3,
    [pbr::OriginalName("MODULE_OP_ROTATE_CREDENTIAL")] ModuleOpRotateCredential = 4,
    [pbr::OriginalName("MODULE_OP_VERIFY_CREDENTIAL")] ModuleOpVerifyCredential = 5,
  }

  #endregion

}

#endregion Designer generated code
