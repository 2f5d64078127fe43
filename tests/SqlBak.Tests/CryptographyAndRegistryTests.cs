/*
 * Tests the cryptography and registry helpers on their own, without the shared program fixture.
 * The first test takes the key and IV that CreateConfig writes, unprotects them with DPAPI and
 * checks a Rijndael round trip. The second test writes and reads HKCU values through both
 * RegistryManager classes, including how defaults are stored.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;
using Zaldano.Core.Cryptography;
using Zaldano.SqlBak.Installation;
using ZALDANO.Data.CurrentApp;

namespace SqlBak.Tests
{
    public class CryptographyAndRegistryTests
    {
        [Fact]
        public void EncryptionRoundTripsWithCreateConfigKeys()
        {
            string file = Path.GetTempFileName();
            // Writes a fresh configuration to a temporary file only to read back its Security
            // element; the file is deleted right after loading.
            CreateConfig.WriteConfig(file);
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            XmlElement security = (XmlElement)doc.DocumentElement.SelectSingleNode("Security");
            // Key and IV are stored as hex of DPAPI-protected bytes, so they decode in two steps:
            // FromHex, then UnProtectThis.
            byte[] key = DpapiWrapper.UnProtectThis(DpapiWrapper.FromHex(security.GetAttribute("key")));
            byte[] iv = DpapiWrapper.UnProtectThis(DpapiWrapper.FromHex(security.GetAttribute("iv")));
            // 24 bytes is a 192-bit key, one of the sizes Rijndael accepts.
            Assert.Equal(24, key.Length);

            EncryptionWrapper wrapper = new EncryptionWrapper(EncryptionAlgorithm.Rijndael, key, iv);
            // The é checks that non-ASCII text survives the encryption round trip.
            string secret = "Data Source=db;Initial Catalog=Sales;User Id=sa;Password=Sécret";
            string encrypted = wrapper.Encrypt(secret);
            Assert.DoesNotContain("Password", encrypted);
            Assert.Equal(secret, wrapper.Decrypt(encrypted));
        }

        [Fact]
        public void RegistryManagersSetGetAndStoreDefaults()
        {
            // A random name keeps this test's HKCU values apart from any earlier run or real
            // setting.
            string name = "test-" + Guid.NewGuid().ToString("N");

            ZALDANO.Utility.RegistryManager utility = ZALDANO.Utility.RegistryManager.HkcuRegistryManager;
            utility.SetValue(NortanexApplication.SqlBak, RegistryKeys.Configuration, name, "one");
            Assert.Equal("one", utility.GetValue(NortanexApplication.SqlBak, RegistryKeys.Configuration, name));
            // Asking with a default for a missing value returns the default, and the next call
            // without one finds "30", so the default was written.
            Assert.Equal("30", utility.GetValue(RegistryKeys.Configuration, name + "-default", "30"));
            Assert.Equal("30", utility.GetValue(RegistryKeys.Configuration, name + "-default"));

            Zaldano.SqlBak.Support.RegistryManager support = Zaldano.SqlBak.Support.RegistryManager.HkcuRegistryManager;
            // The second manager reads the value the first one wrote, so both use the same key for
            // the same application.
            Assert.Equal("one", support.GetValue(NortanexApplication.SqlBak, RegistryKeys.Configuration, name));
            Assert.Null(support.GetValue(RegistryKeys.BackupUtilityJobs, name));
            Assert.Equal("7", support.GetValue(RegistryKeys.BackupUtilityJobs, name, "7"));
            Assert.Equal("7", support.GetValue(RegistryKeys.BackupUtilityJobs, name));
            // A lookup by name alone throws ArgumentException.
            Assert.Throws<ArgumentException>(() => support.GetValue(name));
        }
    }
}
