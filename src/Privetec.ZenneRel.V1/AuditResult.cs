/*
 * Declares the outcome codes for an auditable event as a protobuf enum; only the integers 0 to 3
 * travel in binary form, so renumbering a member would change how stored or sent results decode.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum AuditResult {
    [pbr::OriginalName("AUDIT_RESULT_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("AUDIT_RESULT_SUCCESS")] Success = 1,
    [pbr::OriginalName("AUDIT_RESULT_FAILURE")] Failure = 2,
    [pbr::OriginalName("AUDIT_RESULT_PARTIAL")] Partial = 3,
  }

  #endregion

}

#endregion Designer generated code
