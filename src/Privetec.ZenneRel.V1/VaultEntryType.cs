/*
 * Enumerates the kinds of vault entry a protobuf message can describe as codes 0 to 9. These run
 * from passwords, SSH keys, API keys and certificates to the service account and break-glass
 * entries.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Privetec.ZenneRel.V1 {

  #region Enums
  public enum VaultEntryType {
    [pbr::OriginalName("VAULT_ENTRY_TYPE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("VAULT_ENTRY_PASSWORD")] VaultEntryPassword = 1,
    [pbr::OriginalName("VAULT_ENTRY_SSH_KEY")] VaultEntrySshKey = 2,
    [pbr::OriginalName("VAULT_ENTRY_API_KEY")] VaultEntryApiKey = 3,
    [pbr::OriginalName("VAULT_ENTRY_CERTIFICATE")] VaultEntryCertificate = 4,
    /// <summary>
    /// Codes 5 to 7 pair by name with ServiceAccountRole's DRA, PA and ARA, which use 1 to 3.
    /// Converting between the two needs an offset of 4 or an explicit map; a plain cast of 5 would
    /// give no named role.
    /// </summary>
    [pbr::OriginalName("VAULT_ENTRY_SERVICE_ACCOUNT_DRA")] VaultEntryServiceAccountDra = 5,
    [pbr::OriginalName("VAULT_ENTRY_SERVICE_ACCOUNT_PA")] VaultEntryServiceAccountPa = 6,
    [pbr::OriginalName("VAULT_ENTRY_SERVICE_ACCOUNT_ARA")] VaultEntryServiceAccountAra = 7,
    /// <summary>
    /// VaultEntryRagLlmApiKey has its own code, 8, apart from the general VaultEntryApiKey at 3, so
    /// matching on 3 alone does not cover it.
    /// </summary>
    [pbr::OriginalName("VAULT_ENTRY_RAG_LLM_API_KEY")] VaultEntryRagLlmApiKey = 8,
    [pbr::OriginalName("VAULT_ENTRY_BREAK_GLASS")] VaultEntryBreakGlass = 9,
  }

  #endregion

}

#endregion Designer generated code
