/*
 * Holds the health codes reported for a backend as a protobuf enum, with 0 for an unset value and
 * 1 to 4 for healthy, degraded, failed and unreachable.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  /// <summary>
  /// ServiceHealthStatus is the aggregated backend health as seen by the DRA or PA.
  /// </summary>
  public enum ServiceHealthStatus {
    /// <summary>
    /// Every member keeps the ServiceHealth prefix in its C# name, so code must write
    /// ServiceHealthHealthy rather than Healthy.
    /// </summary>
    [pbr::OriginalName("SERVICE_HEALTH_UNSPECIFIED")] ServiceHealthUnspecified = 0,
    [pbr::OriginalName("SERVICE_HEALTH_HEALTHY")] ServiceHealthHealthy = 1,
    [pbr::OriginalName("SERVICE_HEALTH_DEGRADED")] ServiceHealthDegraded = 2,
    [pbr::OriginalName("SERVICE_HEALTH_FAILED")] ServiceHealthFailed = 3,
    [pbr::OriginalName("SERVICE_HEALTH_UNREACHABLE")] ServiceHealthUnreachable = 4,
  }

  #endregion

}

#endregion Designer generated code
