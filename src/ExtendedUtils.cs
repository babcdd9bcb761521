using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ExtendedUtils
{
    public enum KeyAlgorithms
    {
        kaDefault
    }

    public enum SizeOfKey
    {
        skBits256 = 256
    }

    public enum HashEncoding
    {
        heHexDigits
    }

    public enum HashAlgorithms
    {
        haDefault
    }

    /// <summary>
    /// Values by name, as the key and hash collections hold them.
    /// </summary>
    public class NamedValues : Dictionary<string, string>
    {
        public bool Contains(string name)
        {
            return ContainsKey(name);
        }
    }

    public class KeysCollection : NamedValues { }

    public class HashesCollection : NamedValues { }

    /// <summary>
    /// Keys are AES keys, kept as base64 text; hashes are SHA-256 digests. The collections are
    /// kept in the given folder, plain in Collections.xml or encrypted in Collections.dat under a
    /// key made from the entropy, so that only the same entropy opens them again. Encrypted data
    /// is the random IV followed by the AES-CBC cipher text.
    /// </summary>
    public class KeysHandler
    {
        public const string STR_PLAIN_FILE = "Collections.xml";
        public const string STR_ENCRYPTED_FILE = "Collections.dat";
        private byte[] entropyKey;
        private KeysCollection keys = null;
        private HashesCollection hashes = null;

        public KeysHandler(byte[] entropy)
        {
            using (SHA256 sha = SHA256.Create())
                entropyKey = sha.ComputeHash(entropy);
        }

        public KeysCollection Keys
        {
            get { return keys; }
            set { keys = value; }
        }

        public HashesCollection Hashes
        {
            get { return hashes; }
            set { hashes = value; }
        }

        public string CreateSymmKey(KeyAlgorithms algorithm, SizeOfKey size)
        {
            byte[] key = new byte[(int)size / 8];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(key);
            return Convert.ToBase64String(key);
        }

        /// <summary>
        /// The digest of the text's UTF-8 bytes, after the salt when one is given, in upper-case hex.
        /// </summary>
        public string CreateHash(string text, HashEncoding encoding, HashAlgorithms algorithm, byte[] salt)
        {
            MemoryStream data = new MemoryStream();

            if (salt != null)
                data.Write(salt, 0, salt.Length);
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            data.Write(textBytes, 0, textBytes.Length);

            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data.ToArray())).Replace("-", "");
        }

        public void LoadLocalCollections(string path, ref KeysCollection keys, ref HashesCollection hashes)
        {
            readCollections(File.ReadAllBytes(Path.Combine(path, STR_PLAIN_FILE)), ref keys, ref hashes);
        }

        public void LoadLocalEncryptedCollections(string path, ref KeysCollection keys, ref HashesCollection hashes)
        {
            readCollections(decrypt(entropyKey, File.ReadAllBytes(Path.Combine(path, STR_ENCRYPTED_FILE))), ref keys, ref hashes);
        }

        public void SaveLocalEncryptedCollections(string path, KeysCollection keys, HashesCollection hashes)
        {
            File.WriteAllBytes(Path.Combine(path, STR_ENCRYPTED_FILE), encrypt(entropyKey, writeCollections(keys, hashes)));
        }

        /// <summary>
        /// Writes the collections to destinationPath encrypted under the given key, for another
        /// machine that holds that key.
        /// </summary>
        public void SaveRemoteCollections(KeysCollection keys, HashesCollection hashes, string destinationPath, string key)
        {
            File.WriteAllBytes(destinationPath, Encrypt(key, writeCollections(keys, hashes)));
        }

        /// <summary>
        /// Encrypts the object under the key and only then writes the file.
        /// </summary>
        public void Serialize(string key, object obj, string path)
        {
            MemoryStream stream = new MemoryStream();

            new BinaryFormatter().Serialize(stream, obj);
            File.WriteAllBytes(path, Encrypt(key, stream.ToArray()));
        }

        public object Deserialize(string key, string path)
        {
            return new BinaryFormatter().Deserialize(new MemoryStream(Decrypt(key, File.ReadAllBytes(path))));
        }

        public byte[] Encrypt(string key, byte[] data)
        {
            return encrypt(Convert.FromBase64String(key), data);
        }

        public byte[] Decrypt(string key, byte[] data)
        {
            return decrypt(Convert.FromBase64String(key), data);
        }

        private static byte[] encrypt(byte[] key, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];

                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return result;
                }
            }
        }

        private static byte[] decrypt(byte[] key, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];

                Array.Copy(data, iv, iv.Length);
                aes.Key = key;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
            }
        }

        /// <summary>
        /// &lt;Collections&gt; holding a &lt;Key Name=".."&gt; or &lt;Hash Name=".."&gt; element per
        /// entry, with the value as its text.
        /// </summary>
        private static byte[] writeCollections(KeysCollection keys, HashesCollection hashes)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Collections"));

            foreach (KeyValuePair<string, string> key in keys)
                addEntry(root, "Key", key);
            foreach (KeyValuePair<string, string> hash in hashes)
                addEntry(root, "Hash", hash);
            return Encoding.UTF8.GetBytes(doc.OuterXml);
        }

        private static void addEntry(XmlElement root, string kind, KeyValuePair<string, string> entry)
        {
            XmlElement element = (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement(kind));

            element.SetAttribute("Name", entry.Key);
            element.InnerText = entry.Value;
        }

        private static void readCollections(byte[] xml, ref KeysCollection keys, ref HashesCollection hashes)
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml(Encoding.UTF8.GetString(xml));
            keys = new KeysCollection();
            hashes = new HashesCollection();
            foreach (XmlElement element in doc.DocumentElement.ChildNodes)
            {
                NamedValues collection = element.Name == "Key" ? (NamedValues)keys : hashes;
                collection.Add(element.GetAttribute("Name"), element.InnerText);
            }
        }
    }
}
