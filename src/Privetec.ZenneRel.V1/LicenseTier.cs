/*
 * Enumerates license tiers as a protobuf enum whose integers 0 to 3 are what binary messages
 * carry.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum LicenseTier {
    /// <summary>
    /// A field left unset reads as Unspecified, which is distinct from Standard, so a missing tier
    /// is not read as Standard.
    /// </summary>
    [pbr::OriginalName("LICENSE_TIER_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LICENSE_TIER_STANDARD")] Standard = 1,
    [pbr::OriginalName("LICENSE_TIER_ENTERPRISE")] Enterprise = 2,
    /// <summary>
    ///  Enterprise + MSP feature
    /// </summary>
    [pbr::OriginalName("LICENSE_TIER_MSP")] Msp = 3,
  }

  #endregion

}

#endregion Designer generated code
