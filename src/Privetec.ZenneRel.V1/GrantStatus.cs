/*
 * Lists the states a grant can be reported in as a protobuf enum, with OriginalName holding the
 * schema name used when a value is written as JSON.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum GrantStatus {
    [pbr::OriginalName("GRANT_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("GRANT_STATUS_PENDING")] Pending = 1,
    [pbr::OriginalName("GRANT_STATUS_ACTIVE")] Active = 2,
    [pbr::OriginalName("GRANT_STATUS_REVOKING")] Revoking = 3,
    [pbr::OriginalName("GRANT_STATUS_REVOKED")] Revoked = 4,
    [pbr::OriginalName("GRANT_STATUS_EXPIRED")] Expired = 5,
    /// <summary>
    /// The failure states have their own codes, 6 and 7, apart from Revoked and Expired, so a check
    /// for Revoked alone does not match RevokeFailed.
    /// </summary>
    [pbr::OriginalName("GRANT_STATUS_PROVISION_FAILED")] ProvisionFailed = 6,
    [pbr::OriginalName("GRANT_STATUS_REVOKE_FAILED")] RevokeFailed = 7,
  }

  #endregion

}

#endregion Designer generated code
