/*
 * Names service account roles as protobuf codes 1 to 3, with 0 for unset. The DRA, PA and ARA
 * members line up by name with the service account entries of VaultEntryType, which use codes 5 to
 * 7 instead.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum ServiceAccountRole {
    [pbr::OriginalName("SERVICE_ACCOUNT_ROLE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SERVICE_ACCOUNT_DRA")] ServiceAccountDra = 1,
    [pbr::OriginalName("SERVICE_ACCOUNT_PA")] ServiceAccountPa = 2,
    [pbr::OriginalName("SERVICE_ACCOUNT_ARA")] ServiceAccountAra = 3,
  }

  #endregion

}

#endregion Designer generated code
