/*
 * Reports update states as protobuf codes, with InProgress at 1 followed by Success, RolledBack
 * and Failed at 2 to 4.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum UpdateStatus {
    [pbr::OriginalName("UPDATE_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("UPDATE_STATUS_IN_PROGRESS")] InProgress = 1,
    [pbr::OriginalName("UPDATE_STATUS_SUCCESS")] Success = 2,
    /// <summary>
    /// RolledBack and Failed are separate codes, 3 and 4, so a check for Failed alone does not
    /// match RolledBack.
    /// </summary>
    [pbr::OriginalName("UPDATE_STATUS_ROLLED_BACK")] RolledBack = 3,
    [pbr::OriginalName("UPDATE_STATUS_FAILED")] Failed = 4,
  }

  #endregion

}

#endregion Designer generated code
