/*
 * Gives the role codes a node reports in protobuf messages, with 0 as the unset default and
 * Primary, Standby and Witness as 1 to 3.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum NodeRole {
    [pbr::OriginalName("NODE_ROLE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("NODE_ROLE_PRIMARY")] Primary = 1,
    [pbr::OriginalName("NODE_ROLE_STANDBY")] Standby = 2,
    [pbr::OriginalName("NODE_ROLE_WITNESS")] Witness = 3,
  }

  #endregion

}

#endregion Designer generated code
