/*
 * Lists the session kinds a protobuf message can carry, SSH, RDP, database, local endpoint and
 * API, as codes 1 to 5, with 0 for unset.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum SessionType {
    [pbr::OriginalName("SESSION_TYPE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SESSION_TYPE_SSH")] Ssh = 1,
    /// <summary>
    /// Rdp is 2 here as in RecordingType, but the enums are separate types; a cast between them
    /// maps Rdp to Rdp yet Ssh to Terminal.
    /// </summary>
    [pbr::OriginalName("SESSION_TYPE_RDP")] Rdp = 2,
    [pbr::OriginalName("SESSION_TYPE_DATABASE")] Database = 3,
    [pbr::OriginalName("SESSION_TYPE_LOCAL_ENDPOINT")] LocalEndpoint = 4,
    [pbr::OriginalName("SESSION_TYPE_API")] Api = 5,
  }

  #endregion

}

#endregion Designer generated code
