/*
 * Lists the kinds of recording a protobuf message can describe, terminal or RDP, as 1 and 2, with
 * 0 for a type that was never set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum RecordingType {
    [pbr::OriginalName("RECORDING_TYPE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RECORDING_TYPE_TERMINAL")] Terminal = 1,
    [pbr::OriginalName("RECORDING_TYPE_RDP")] Rdp = 2,
  }

  #endregion

}

#endregion Designer generated code
