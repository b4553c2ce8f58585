/*
 * Enumerates recording states as a protobuf enum; binary messages carry only the integers 0 to 4,
 * so the numbers, not the names, must stay fixed for stored data to decode the same way.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum RecordingStatus {
    [pbr::OriginalName("RECORDING_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RECORDING_STATUS_RECORDING")] Recording = 1,
    [pbr::OriginalName("RECORDING_STATUS_FINALISED")] Finalised = 2,
    [pbr::OriginalName("RECORDING_STATUS_CORRUPT")] Corrupt = 3,
    [pbr::OriginalName("RECORDING_STATUS_PURGED")] Purged = 4,
  }

  #endregion

}

#endregion Designer generated code
