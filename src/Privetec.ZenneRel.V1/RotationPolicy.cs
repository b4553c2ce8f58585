/*
 * Enumerates rotation policy codes 0 to 5 for protobuf messages; the enum carries only labels and
 * no interval, so Daily, Weekly and Monthly mean nothing until code reading the value acts on
 * them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum RotationPolicy {
    [pbr::OriginalName("ROTATION_POLICY_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Manual, at 1, is distinct from the unset 0, so a policy that was never chosen does not read
    /// as Manual.
    /// </summary>
    [pbr::OriginalName("ROTATION_POLICY_MANUAL")] Manual = 1,
    [pbr::OriginalName("ROTATION_POLICY_DAILY")] Daily = 2,
    [pbr::OriginalName("ROTATION_POLICY_WEEKLY")] Weekly = 3,
    [pbr::OriginalName("ROTATION_POLICY_MONTHLY")] Monthly = 4,
    [pbr::OriginalName("ROTATION_POLICY_ON_CHECKIN")] OnCheckin = 5,
  }

  #endregion

}

#endregion Designer generated code
