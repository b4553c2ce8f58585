/*
 * Defines the status codes that module responses carry as a protobuf enum. Unlike the other enums
 * here, zero is Ok rather than Unspecified. A response whose status field was never set therefore
 * reads as success, so error paths must set a nonzero code explicitly.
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
  /// ZenneRelStatus is the canonical status code for all module responses.
  /// </summary>
  public enum ZenneRelStatus {
    /// <summary>
    ///  Success.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_OK")] Ok = 0,
    /// <summary>
    /// Codes 1 to 5 cover lookup, duplicate, validation and access failures; 6 to 9 cover vault and
    /// license failures; 10 to 12 cover module, internal and unimplemented errors.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_NOT_FOUND")] NotFound = 1,
    [pbr::OriginalName("ZENNEREL_STATUS_ALREADY_EXISTS")] AlreadyExists = 2,
    [pbr::OriginalName("ZENNEREL_STATUS_INVALID_REQUEST")] InvalidRequest = 3,
    [pbr::OriginalName("ZENNEREL_STATUS_PERMISSION_DENIED")] PermissionDenied = 4,
    [pbr::OriginalName("ZENNEREL_STATUS_UNAUTHENTICATED")] Unauthenticated = 5,
    /// <summary>
    /// VaultError, 6, and VaultCheckoutUnauthorized, 7, are separate codes, so a handler matching
    /// only VaultError misses the permission case.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_VAULT_ERROR")] VaultError = 6,
    /// <summary>
    ///  Vault permission check failed.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_VAULT_CHECKOUT_UNAUTHORIZED")] VaultCheckoutUnauthorized = 7,
    /// <summary>
    /// LicenseInsufficient, 8, and LicenseOnHold, 9, are distinct codes; nothing shown maps
    /// LicenseState values such as OnHold onto them, so that mapping must be done by callers.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_LICENSE_INSUFFICIENT")] LicenseInsufficient = 8,
    [pbr::OriginalName("ZENNEREL_STATUS_LICENSE_ON_HOLD")] LicenseOnHold = 9,
    [pbr::OriginalName("ZENNEREL_STATUS_MODULE_ERROR")] ModuleError = 10,
    [pbr::OriginalName("ZENNEREL_STATUS_INTERNAL_ERROR")] InternalError = 11,
    /// <summary>
    ///  Module operation not yet implemented.
    /// </summary>
    [pbr::OriginalName("ZENNEREL_STATUS_NOT_IMPLEMENTED")] NotImplemented = 12,
  }

  #endregion

}

#endregion Designer generated code
