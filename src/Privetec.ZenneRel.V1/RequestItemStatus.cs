/*
 * Enumerates the states of a request item as protobuf enum values whose OriginalName strings
 * supply the schema names used in JSON.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum RequestItemStatus {
    [pbr::OriginalName("REQUEST_ITEM_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("REQUEST_ITEM_STATUS_PENDING")] Pending = 1,
    [pbr::OriginalName("REQUEST_ITEM_STATUS_APPROVED")] Approved = 2,
    [pbr::OriginalName("REQUEST_ITEM_STATUS_DENIED")] Denied = 3,
    /// <summary>
    /// Granted and Revoked, 4 and 5, are separate codes from Approved at 2, so an item reported
    /// Approved is distinct from one reported Granted.
    /// </summary>
    [pbr::OriginalName("REQUEST_ITEM_STATUS_GRANTED")] Granted = 4,
    [pbr::OriginalName("REQUEST_ITEM_STATUS_REVOKED")] Revoked = 5,
    [pbr::OriginalName("REQUEST_ITEM_STATUS_EXPIRED")] Expired = 6,
  }

  #endregion

}

#endregion Designer generated code
