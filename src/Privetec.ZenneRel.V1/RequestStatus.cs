/*
 * Enumerates request-level states as a protobuf enum whose codes differ from RequestItemStatus.
 * For example, item Pending and Approved are 1 and 2, while here they are 3 and 4. Casting an
 * integer from one enum to the other therefore maps to a different name: item Approved (2) becomes
 * request Submitted.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum RequestStatus {
    [pbr::OriginalName("REQUEST_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("REQUEST_STATUS_DRAFT")] Draft = 1,
    [pbr::OriginalName("REQUEST_STATUS_SUBMITTED")] Submitted = 2,
    [pbr::OriginalName("REQUEST_STATUS_PENDING")] Pending = 3,
    [pbr::OriginalName("REQUEST_STATUS_APPROVED")] Approved = 4,
    [pbr::OriginalName("REQUEST_STATUS_DENIED")] Denied = 5,
    [pbr::OriginalName("REQUEST_STATUS_CANCELLED")] Cancelled = 6,
    [pbr::OriginalName("REQUEST_STATUS_EXPIRED")] Expired = 7,
    /// <summary>
    /// Partial, at 8, has no counterpart in RequestItemStatus.
    /// </summary>
    [pbr::OriginalName("REQUEST_STATUS_PARTIAL")] Partial = 8,
  }

  #endregion

}

#endregion Designer generated code
