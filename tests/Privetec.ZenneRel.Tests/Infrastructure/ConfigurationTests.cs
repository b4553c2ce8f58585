/*
 * Tests the configuration layer: decrypting encrypted config values with a content key kept in the
 * Linux kernel keyring, loading the setup wizard's file with environment overrides, and the
 * validator. Encrypt produces the same format the parser reads: "ENC:AES256GCM:" followed by
 * base64 of nonce, ciphertext and tag. The config key path is the associated data, so a value only
 * decrypts under the key it was written for. The class joins the serialised collection because one
 * test sets process-wide environment variables.
 */
using System.Security.Cryptography;
using System.Text;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Infrastructure.Security;
using Privetec.ZenneRel.Infrastructure.Security.Backends;

namespace Privetec.ZenneRel.Tests.Infrastructure;

[Collection("ProcessEnvironment")]
public sealed class ConfigurationTests
{
    /// <summary>A kernel keyring slot of the test's own, so the machine's CEK is never touched.</summary>
    private sealed class TestCekSlot() : LinuxKernelKeyringBackend("zennerel-test:cek:" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Uses a 12-byte random nonce and a 16-byte tag. AES-GCM's ciphertext is as long as the
    /// plaintext.
    /// </summary>
    private static string Encrypt(byte[] cek, string plaintext, string keyPath)
    {
        var nonce = RandomNumberGenerator.GetBytes(12);
        var plain = Encoding.UTF8.GetBytes(plaintext);
        var cipher = new byte[plain.Length];
        var tag = new byte[16];
        using (var gcm = new AesGcm(cek, 16)) gcm.Encrypt(nonce, plain, cipher, tag, Encoding.UTF8.GetBytes(keyPath));
        // For "Host=db;Password=pw" (19 bytes), the encoded blob is 12 + 19 + 16 = 47 bytes.
        return "ENC:AES256GCM:" + Convert.ToBase64String([.. nonce, .. cipher, .. tag]);
    }

    [Fact]
    public async Task Cek_from_the_keyring_decrypts_config_values_under_their_own_key_path()
    {
        // The slot has a random name and is always deleted in finally, even if an assertion fails.
        var slot = new TestCekSlot();
        try
        {
            // One manager rotates, which creates a key in the slot. A second, fresh manager then
            // initialises from the keyring, as a restarted process would.
            await new CekManager(slot, NullLogger<CekManager>.Instance).RotateCekAsync();
            var cekManager = new CekManager(slot, NullLogger<CekManager>.Instance);
            await cekManager.InitialiseAsync();
            var parser = new EncryptedConfigValueParser(cekManager, NullLogger<EncryptedConfigValueParser>.Instance);
            var encrypted = Encrypt(cekManager.GetCek(), "Host=db;Password=pw", "Database:GlobalConnectionString");

            Assert.Equal("Host=db;Password=pw", parser.Parse(encrypted, "Database:GlobalConnectionString"));
            // Without the AES prefix: "ENC:PLAINTEXT:" is stripped, a value without a prefix is
            // returned as is, and an unknown ENC scheme is also returned unchanged.
            Assert.Equal("plain", parser.Parse("ENC:PLAINTEXT:plain"));
            Assert.Equal("as-is", parser.Parse("as-is"));
            Assert.Equal("ENC:OTHER:x", parser.Parse("ENC:OTHER:x"));
            // The same blob under a different key path fails authentication because the associated
            // data differs. Invalid base64 fails as well.
            Assert.Throws<ConfigDecryptionException>(() => parser.Parse(encrypted, "Database:Other"));
            Assert.Throws<ConfigDecryptionException>(() => parser.Parse("ENC:AES256GCM:%%%", "k"));
        }
        finally
        {
            await slot.DeleteAsync(default);
        }
        // Once the slot is deleted, a new manager cannot initialise.
        await Assert.ThrowsAsync<CekNotFoundException>(() => new CekManager(slot, NullLogger<CekManager>.Instance).InitialiseAsync());
    }

    [Fact]
    public void Loader_binds_the_setup_wizards_file_and_environment_overrides_it()
    {
        // The wizard's sample file is read from the test output directory.
        var path = Path.Combine(AppContext.BaseDirectory, "Infrastructure", "wizard-zennerel.config");
        Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", path);
        // The double underscore maps to the Logging:MinLevel key. This value overrides the file
        // and is asserted as Debug.
        Environment.SetEnvironmentVariable("ZENNEREL__Logging__MinLevel", "Debug");
        try
        {
            var config = new ZenneRelConfigLoader(NullLogger<ZenneRelConfigLoader>.Instance).Load();

            Assert.Equal("node-a", config.Node.NodeName);
            Assert.Equal(7001, config.Node.GrpcPortBase);
            Assert.Equal("postgresql", config.Database.DbType);
            Assert.Equal("Host=127.0.0.1;Port=5432;Database=zr_global;Username=zr_svc;Password=Db!Pass1",
                config.Database.GlobalConnectionString);
            Assert.Equal(("stepca", "/tmp/ca.pem", "ABCDEF0123456789ABCDEF", "/tmp/certs"),
                (config.Pki.PkiMode, config.Pki.CaCertPath, config.Pki.IntermediateThumbprint, config.Pki.ServiceCertBasePath));
            Assert.Equal("https://lvs.privetec.net/v1/validate", config.Lvs.HostedEndpoint);
            Assert.Equal(("root", "Root Admin", "root@example.test"),
                (config.Setup!.AdminUsername, config.Setup.AdminDisplayName, config.Setup.AdminEmail));
            // The file holds only a hash of the admin password, so it is checked by verification,
            // not by comparison.
            Assert.True(PasswordHasher.VerifyPassword("Adm1nPass!", config.Setup.AdminPasswordHash));
            Assert.Equal("Debug", config.Logging.MinLevel);

            // Validate throws on any failure, so reaching the end of the block means the loaded
            // file is valid.
            new ZenneRelConfigValidator(NullLogger<ZenneRelConfigValidator>.Instance).Validate(config);
        }
        finally
        {
            // Both variables are cleared so later tests in the collection see neither the path nor
            // the override.
            Environment.SetEnvironmentVariable("ZENNEREL_CONFIG_PATH", null);
            Environment.SetEnvironmentVariable("ZENNEREL__Logging__MinLevel", null);
        }
    }

    [Fact]
    public void Validator_reports_every_failure_at_once()
    {
        // Five bad settings: a blank node name (whitespace counts as missing), port base 80 (below
        // 1024), an empty connection string, an unsupported database type and an unknown log
        // level.
        var config = new ZenneRelConfig
        {
            Node = { NodeName = " ", GrpcPortBase = 80 },
            Database = { GlobalConnectionString = "", DbType = "oracle" },
            Logging = { MinLevel = "Loud" },
        };

        var ex = Assert.Throws<ConfigurationValidationException>(() =>
            new ZenneRelConfigValidator(NullLogger<ZenneRelConfigValidator>.Instance).Validate(config));

        // The failures are collected in this order rather than stopping at the first. The message
        // counts them and numbers them from [1].
        Assert.Collection(ex.Failures,
            f => Assert.StartsWith("node.node_name is required", f),
            f => Assert.StartsWith("node.grpc_port_base must be between 1024 and 65000", f),
            f => Assert.StartsWith("database.global_connection_string is required", f),
            f => Assert.StartsWith("database.db_type 'oracle' is not supported", f),
            f => Assert.StartsWith("logging.min_level 'Loud' is not a valid", f));
        Assert.StartsWith("Configuration validation failed with 5 error(s):\n  [1] node.node_name", ex.Message);
    }
}
