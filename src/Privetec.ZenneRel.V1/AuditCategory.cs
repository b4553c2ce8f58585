/*
 * Defines the integer codes that classify an auditable event for use in protobuf messages. Binary
 * messages carry only the integer, while each OriginalName string gives the schema name that the
 * protobuf runtime uses for JSON text and reflection. Renumbering a member would therefore change
 * how stored or sent events decode.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  /// <summary>
  /// AuditCategory classifies the type of auditable event.
  /// </summary>
  public enum AuditCategory {
    /// <summary>
    /// Zero is what an unset field reads as, so an event built without a category reports
    /// Unspecified rather than any real class.
    /// </summary>
    [pbr::OriginalName("AUDIT_CATEGORY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("AUDIT_CATEGORY_ACCESS_REQUEST")] AccessRequest = 1,
    [pbr::OriginalName("AUDIT_CATEGORY_ACCESS_GRANT")] AccessGrant = 2,
    [pbr::OriginalName("AUDIT_CATEGORY_ACCESS_REVOKE")] AccessRevoke = 3,
    [pbr::OriginalName("AUDIT_CATEGORY_APPROVAL")] Approval = 4,
    [pbr::OriginalName("AUDIT_CATEGORY_RESOURCE_MGMT")] ResourceMgmt = 5,
    [pbr::OriginalName("AUDIT_CATEGORY_USER_MGMT")] UserMgmt = 6,
    [pbr::OriginalName("AUDIT_CATEGORY_ROLE_CHANGE")] RoleChange = 7,
    [pbr::OriginalName("AUDIT_CATEGORY_CREDENTIAL_ROTATION")] CredentialRotation = 8,
    [pbr::OriginalName("AUDIT_CATEGORY_MODULE_ACTION")] ModuleAction = 9,
  }

  #endregion

}

#endregion Designer generated code
