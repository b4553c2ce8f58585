/*
 * Enumerates license states for protobuf messages; binary messages hold the integers 0 to 6, and
 * OriginalName maps each member to its schema name.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum LicenseState {
    [pbr::OriginalName("LICENSE_STATE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LICENSE_STATE_VALID")] Valid = 1,
    /// <summary>
    /// WarningW1 and WarningW2 are separate codes, 2 and 3, so a reader must match both to catch
    /// every warning state.
    /// </summary>
    [pbr::OriginalName("LICENSE_STATE_WARNING_W1")] WarningW1 = 2,
    [pbr::OriginalName("LICENSE_STATE_WARNING_W2")] WarningW2 = 3,
    [pbr::OriginalName("LICENSE_STATE_ON_HOLD")] OnHold = 4,
    [pbr::OriginalName("LICENSE_STATE_EXPIRED")] Expired = 5,
    [pbr::OriginalName("LICENSE_STATE_INVALID")] Invalid = 6,
  }

  #endregion

}

#endregion Designer generated code
