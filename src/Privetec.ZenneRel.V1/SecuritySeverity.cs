/*
 * Declares severity levels for protobuf messages. Info, Warning and Critical take 1 to 3 in rising
 * order, so comparing the integers ranks them, but Unspecified at 0 would then rank below Info.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum SecuritySeverity {
    [pbr::OriginalName("SECURITY_SEVERITY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SECURITY_SEVERITY_INFO")] Info = 1,
    [pbr::OriginalName("SECURITY_SEVERITY_WARNING")] Warning = 2,
    [pbr::OriginalName("SECURITY_SEVERITY_CRITICAL")] Critical = 3,
  }

  #endregion

}

#endregion Designer generated code
