/*
 * Tests key storage and profile encryption. KeysHandler saves key and hash collections to an
 * encrypted file that reopens only with the same entropy bytes. InstallerEncDecHandler.Instance is
 * a single shared object, so every test closes and re-initializes it and works in its own
 * temporary folder. The tests cover which default keys Open adds, failures that leave a profile
 * file unchanged, and reopening after Close.
 */
using System;
using System.IO;
using System.Text;
using ExtendedUtils;
using Xunit;
using ZMCfgLib;

namespace CyreZo.Tests
{
    public class EncryptionTests
    {
        /// <summary>
        /// A new GUID per instance, and xUnit makes one instance per test, so no two tests share
        /// key files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cyrezo-keys-" + Guid.NewGuid().ToString("N"));
        private readonly InstallerEncDecHandler handler = InstallerEncDecHandler.Instance;

        public EncryptionTests()
        {
            Host.Reset();
            Directory.CreateDirectory(folder);
            // Close followed by InitializeHandler undoes whatever a previous test left open on the
            // shared handler; without InitializeHandler, encrypting throws, as the last test
            // shows.
            handler.Close();
            handler.InitializeHandler();
        }

        [Fact]
        public void Collections_SavedEncrypted_OpenAgainOnlyWithTheSameEntropy()
        {
            // Saving and loading use identical entropy bytes; the load at the end changes only the
            // last character and must fail.
            KeysHandler keysHandler = new KeysHandler(Encoding.ASCII.GetBytes("586-00:11:22:33:44:55"));
            KeysCollection keys = new KeysCollection();
            keys.Add("KeyForLogs", keysHandler.CreateSymmKey(KeyAlgorithms.kaDefault, SizeOfKey.skBits256));
            HashesCollection hashes = new HashesCollection();
            hashes.Add("HashOfMachineId", keysHandler.CreateHash("586-00:11:22:33:44:55", HashEncoding.heHexDigits, HashAlgorithms.haDefault, null));
            keysHandler.SaveLocalEncryptedCollections(folder, keys, hashes);

            // The saved file must not contain the key's text in plain form.
            Assert.DoesNotContain(keys["KeyForLogs"], File.ReadAllText(Path.Combine(folder, KeysHandler.STR_ENCRYPTED_FILE)));
            KeysCollection loadedKeys = null;
            HashesCollection loadedHashes = null;
            new KeysHandler(Encoding.ASCII.GetBytes("586-00:11:22:33:44:55")).LoadLocalEncryptedCollections(folder, ref loadedKeys, ref loadedHashes);
            Assert.Equal(keys["KeyForLogs"], loadedKeys["KeyForLogs"]);
            Assert.Equal(hashes["HashOfMachineId"], loadedHashes["HashOfMachineId"]);
            Assert.ThrowsAny<Exception>(() => new KeysHandler(Encoding.ASCII.GetBytes("586-00:11:22:33:44:56")).LoadLocalEncryptedCollections(folder, ref loadedKeys, ref loadedHashes));
        }

        [Fact]
        public void Profile_UnderAnotherKeyOrAMissingOne_DoesNotOpen_AndTheFileStaysIntact()
        {
            handler.Open(folder, true);
            string path = Path.Combine(folder, "Cafe.xml");
            WLANProfile profile = new WLANProfile();
            profile.Name = "Cafe";
            handler.SerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_APPDATA, profile, path);
            byte[] encrypted = File.ReadAllBytes(path);

            Assert.Equal("Cafe", ((Profile)handler.DeSerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_APPDATA, path)).Name);
            // A key that exists but is the wrong one fails in any way, while the profiles key and
            // a null profile must give ApplicationException.
            Assert.ThrowsAny<Exception>(() => handler.DeSerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_LOGS, path));
            Assert.Throws<ApplicationException>(() => handler.DeSerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_PROFILES, path));
            Assert.Throws<ApplicationException>(() => handler.SerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_PROFILES, profile, path));
            Assert.Throws<ApplicationException>(() => handler.SerializeProfile_CustomEncryption(InstallerEncDecHandler.STR_KEY_FOR_APPDATA, null, path));
            // None of the failed calls may rewrite the file; its bytes must equal those from the
            // first save.
            Assert.Equal(encrypted, File.ReadAllBytes(path));
        }

        [Fact]
        public void Open_AddsTheDefaultKeysOnlyWhenTheTemporaryKeyIsAbsent()
        {
            string installed = Path.Combine(folder, "installed");
            Directory.CreateDirectory(installed);
            // A plain key file holding only the temporary key.
            File.WriteAllText(Path.Combine(installed, KeysHandler.STR_PLAIN_FILE), "<Collections><Key Name=\"KeyForTempUse\">AAAA</Key></Collections>");

            handler.Open(installed, true);
            // With the temporary key present, Open lists only the profiles key and writes no
            // encrypted file.
            Assert.Equal(new[] { InstallerEncDecHandler.STR_KEY_FOR_PROFILES }, handler.Handler.Keys.Keys);
            Assert.False(File.Exists(Path.Combine(installed, KeysHandler.STR_ENCRYPTED_FILE)));

            handler.Close();
            handler.InitializeHandler();
            // In a folder without the temporary key, Open adds the logs and app-data keys and the
            // machine-id hash, and saves the encrypted file.
            handler.Open(folder, true);
            Assert.True(handler.Handler.Keys.Contains(InstallerEncDecHandler.STR_KEY_FOR_LOGS));
            Assert.True(handler.Handler.Keys.Contains(InstallerEncDecHandler.STR_KEY_FOR_APPDATA));
            Assert.True(handler.Handler.Hashes.Contains(InstallerEncDecHandler.STR_HASH_OF_MACHINEID));
            Assert.True(File.Exists(Path.Combine(folder, KeysHandler.STR_ENCRYPTED_FILE)));
        }

        [Fact]
        public void Close_ThenInitializeHandlerOrOpen_GivesAWorkingHandler()
        {
            handler.Open(folder, false);
            // Kept so that later results can be checked against the key from the first Open.
            string key = handler.Handler.Keys[InstallerEncDecHandler.STR_KEY_FOR_APPDATA];
            handler.Close();

            Assert.False(handler.IsOpen);
            Assert.Throws<ApplicationException>(() => handler.EncryptString(InstallerEncDecHandler.STR_KEY_FOR_APPDATA, "text", Encoding.ASCII));

            handler.InitializeHandler();
            handler.Open(folder, false);
            string encrypted = handler.EncryptString(InstallerEncDecHandler.STR_KEY_FOR_APPDATA, "text", Encoding.ASCII);
            // The string comes back as Base64, and decrypting it with the remembered key gives
            // "text", so the reopened handler used the key saved earlier.
            Assert.Equal("text", Encoding.ASCII.GetString(handler.Handler.Decrypt(key, Convert.FromBase64String(encrypted))));

            handler.Close();
            // Reopening straight after Close, without InitializeHandler, must also work and give
            // the same key.
            handler.Open(folder, false);
            Assert.True(handler.IsOpen);
            Assert.Equal(key, handler.Handler.Keys[InstallerEncDecHandler.STR_KEY_FOR_APPDATA]);
        }
    }
}
