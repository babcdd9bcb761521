/*
 * Keeps one process-wide KeysHandler whose entropy is the upper-case machine identifier, and uses
 * it to load, create, save and apply named keys and hashes. Open must come first. It loads the
 * collections from the encrypted file, falls back to the plain file, and when needed adds the
 * default keys and the machine identifier hash and saves them encrypted. The profile and string
 * methods then look up keys by name and call the handler's Serialize, Deserialize and Encrypt.
 * Close clears the collections and drops the handler, and a later Open rebuilds it through
 * InitializeHandler.
 */
using System;
using System.Windows.Forms;

namespace CyreZo
{
    public class InstallerEncDecHandler
    {
        /// <summary>
        /// Only the logs and app-data keys and the machine identifier hash are created by default.
        /// The public-use and profile keys must come from a loaded file.
        /// </summary>
        public const string STR_KEY_FOR_PUBUSE = "KeyForPubUse";
        public const string STR_KEY_FOR_LOGS = "KeyForLogs";
        public const string STR_KEY_FOR_APPDATA = "KeyForAppData";
        public const string STR_HASH_OF_MACHINEID = "HashOfMachineId";
        public const string STR_KEY_FOR_PROFILES = "KeyForTempUse";

        /// <summary>
        /// The instance is built when the type is first used. The constructor calls GetMachineId,
        /// so a failure there surfaces from Instance as a TypeInitializationException.
        /// </summary>
        private static readonly InstallerEncDecHandler instance = new InstallerEncDecHandler();
        private ExtendedUtils.KeysHandler handler = null;
        /// <summary>
        /// True only between a completed Open and the next Close or InitializeHandler.
        /// </summary>
        private bool opened = false;

        private InstallerEncDecHandler()
        {
            handler = new ExtendedUtils.KeysHandler(getEntropy());
            opened = false;
        }

        public static InstallerEncDecHandler Instance
        {
            get { return instance; }
        }

        public ExtendedUtils.KeysHandler Handler
        {
            get { return handler; }
        }

        public bool IsOpen
        {
            get { return (opened); }
        }

        #region HELPER_FUNCTIONS

        /// <summary>
        /// The ASCII bytes of the upper-cased machine identifier, so the entropy changes whenever
        /// the processor fields or the first Ethernet address change. Failures propagate to the
        /// caller.
        /// </summary>
        private byte[] getEntropy()
        {
            byte[] arrRetVal = new byte[4];

            try
            {
                arrRetVal = System.Text.Encoding.ASCII.GetBytes(ECDevicesUtil.GetMachineId().ToUpper());
            }
            catch (Exception)
            {
                throw;
            }

            return (arrRetVal);
        }

        /// <summary>
        /// Asks the handler for a new 256-bit key for logs and another for app data on each call.
        /// </summary>
        private ExtendedUtils.KeysCollection getDefaultKeys()
        {
            ExtendedUtils.KeysCollection keys = new ExtendedUtils.KeysCollection();

            keys.Add(STR_KEY_FOR_LOGS, handler.CreateSymmKey(ExtendedUtils.KeyAlgorithms.kaDefault, ExtendedUtils.SizeOfKey.skBits256));
            keys.Add(STR_KEY_FOR_APPDATA, handler.CreateSymmKey(ExtendedUtils.KeyAlgorithms.kaDefault, ExtendedUtils.SizeOfKey.skBits256));
            return (keys);
        }

        private ExtendedUtils.HashesCollection getDefaultHashValues()
        {
            ExtendedUtils.HashesCollection hashes = new ExtendedUtils.HashesCollection();

            // The machine identifier is hashed with the default algorithm and stored as hex digits
            // under the machine identifier hash name.
            hashes.Add(STR_HASH_OF_MACHINEID,
                handler.CreateHash(ECDevicesUtil.GetMachineId(), ExtendedUtils.HashEncoding.heHexDigits, ExtendedUtils.HashAlgorithms.haDefault, null));

            return (hashes);
        }

        /// <summary>
        /// The handler's Keys and Hashes are replaced only after the load returns, so a load that
        /// throws leaves the earlier collections in place.
        /// </summary>
        private void loadDefaultCollections(string pathOfCollections, bool plain)
        {
            ExtendedUtils.KeysCollection keys = new ExtendedUtils.KeysCollection();
            ExtendedUtils.HashesCollection hashes = new ExtendedUtils.HashesCollection();

            if (!plain)
            {
                handler.LoadLocalEncryptedCollections(pathOfCollections, ref keys, ref hashes);
            }
            else
            {
                handler.LoadLocalCollections(pathOfCollections, ref keys, ref hashes);
            }

            handler.Keys = keys;
            handler.Hashes = hashes;
        }

        #endregion HELPER_FUNCTIONS


        #region USER_INTERFACE

        /// <summary>
        /// Loads the collections once: first the encrypted file, then the plain file if that fails
        /// or bPlain is set. Later calls do nothing until Close; an Open after Close makes the
        /// handler again. Calls are serialised on this instance.
        /// </summary>
        public void Open(string pathOfCollections, bool bPlain)
        {
            try
            {
                // Monitor on this instance is reentrant, so the lock(this) inside
                // InitializeHandler does not block this thread.
                System.Threading.Monitor.Enter(this);

                if (opened == false)
                {
                    bool bNewRequired = false;

                    // handler is null after Close, and rebuilding it here computes the machine
                    // identifier again.
                    if (handler == null)
                        InitializeHandler();

                    if (handler.Keys == null)
                        handler.Keys = new ExtendedUtils.KeysCollection();

                    if (handler.Hashes == null)
                        handler.Hashes = new ExtendedUtils.HashesCollection();

                    if (bPlain == false)
                    {
                        try
                        {
                            loadDefaultCollections(pathOfCollections, false);
                        }
                        catch { bNewRequired = true; }
                    }
                    else
                        bNewRequired = true;

                    if (bNewRequired)
                    {
                        try
                        {
                            // The flag is cleared first so that a successful plain load counts as
                            // loaded, and only a failure here sets it again.
                            bNewRequired = false;
                            loadDefaultCollections(pathOfCollections, true);
                        }
                        catch { bNewRequired = true; }
                    }

                    // Without the temporary key, missing default keys and hashes are created and saved.
                    if (!handler.Keys.Contains(STR_KEY_FOR_PROFILES))
                    {
                        // If both loads throw, bNewRequired is true, so the defaults are added and
                        // saved encrypted. If a load succeeds and the file holds the logs key and
                        // the machine identifier hash, nothing is written.
                        if ((bNewRequired) ||
                            (handler.Keys.Contains(STR_KEY_FOR_LOGS) == false) ||
                            (handler.Hashes.Contains(STR_HASH_OF_MACHINEID) == false))
                        {
                            // Defaults are merged into a non-empty collection, so loaded keys such
                            // as the public-use key are kept.
                            if (handler.Keys.Count == 0)
                                handler.Keys = getDefaultKeys();
                            else
                            {
                                ExtendedUtils.KeysCollection defaultKeys = getDefaultKeys();

                                foreach (string key in defaultKeys.Keys)
                                    handler.Keys.Add(key, defaultKeys[key]);
                            }

                            if (handler.Hashes.Count == 0)
                                handler.Hashes = getDefaultHashValues();
                            else
                            {
                                ExtendedUtils.HashesCollection defaultHashes = getDefaultHashValues();

                                foreach (string hash in defaultHashes.Keys)
                                    handler.Hashes.Add(hash, defaultHashes[hash]);
                            }

                            handler.SaveLocalEncryptedCollections(pathOfCollections, handler.Keys, handler.Hashes);
                        }
                    }

                    opened = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Clears and drops the collections and the handler, but only when the handler exists and
        /// is open. Afterwards getKey throws and the profile methods do nothing until Open runs
        /// again.
        /// </summary>
        public void Close()
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (handler != null)
                {
                    if (opened)
                    {
                        if (handler.Keys != null)
                            handler.Keys.Clear();
                        if (handler.Hashes != null)
                            handler.Hashes.Clear();
                        handler.Keys = null;
                        handler.Hashes = null;

                        handler = null;
                        opened = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Requires Open. Writes the loaded keys and hashes to destinationPath under the public-use
        /// key, which the loaded file must supply because the defaults do not create it. This
        /// method does not take the instance lock.
        /// </summary>
        public void GenerateRemoteDistribution(string destinationPath)
        {
            try
            {
                if (!opened)
                    throw new ApplicationException("Collections not loaded.");

                handler.SaveRemoteCollections(handler.Keys, handler.Hashes, destinationPath, handler.Keys[STR_KEY_FOR_PUBUSE]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the profile with the app-data key, and returns without writing when the handler
        /// is missing or not open. Errors are shown in a message box and then rethrown.
        /// </summary>
        public void SerializeProfile(object objProfile, string strPath)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((handler != null) && (opened))
                    handler.Serialize(handler.Keys[STR_KEY_FOR_APPDATA], objProfile, strPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in serialization:" + ex.Message);
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Reads with the profile key and returns null when the handler is missing or not open, or
        /// when that key is absent. Errors are shown in a message box and then rethrown.
        /// </summary>
        public object DeSerializeProfile(string strPath)
        {
            object  objProfile  =  null;

            try
            {
                System.Threading.Monitor.Enter(this);
                if ((handler != null) && (opened))
                {
                    if(handler.Keys.Contains(STR_KEY_FOR_PROFILES))
                        objProfile = handler.Deserialize(handler.Keys[STR_KEY_FOR_PROFILES], strPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in De serialization:" + ex.Message + " for PRofile " + strPath);
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }

            return (objProfile);
        }

        /// <summary>
        /// Removes the profile key if present and saves the collections encrypted again. It needs a
        /// handler but not an open one. Without that key, the next Open checks for and adds any
        /// missing defaults.
        /// </summary>
        public void deleteTempKey(string pathOfCollections)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (handler != null)
                {
                    if (handler.Keys.Contains(STR_KEY_FOR_PROFILES))
                        handler.Keys.Remove(STR_KEY_FOR_PROFILES);

                    handler.SaveLocalEncryptedCollections(pathOfCollections, handler.Keys, handler.Hashes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in Deletion:" + ex.Message);
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Makes the handler again, with the machine identity, after Close dropped it. The
        /// collections must then be opened again.
        /// </summary>
        public void InitializeHandler()
        {
            lock (this)
            {
                handler = new ExtendedUtils.KeysHandler(getEntropy());
                opened = false;
            }
        }

        /// <summary>
        /// Requires a prior Open. Saves the loaded keys and hashes encrypted with the machine
        /// identity in the folder of the collections.
        /// </summary>
        public void GenerateLocalEncryptedCollections(string pathOfCollections)
        {
            lock (this)
            {
                if (!opened)
                    throw new ApplicationException("Collections not loaded.");

                handler.SaveLocalEncryptedCollections(pathOfCollections, handler.Keys, handler.Hashes);
            }
        }

        /// <summary>
        /// The text's bytes in the given encoding, encrypted under the named key, as base64 text.
        /// </summary>
        public string EncryptString(string keyName, string text, System.Text.Encoding encoding)
        {
            // Not gated on opened: getKey throws when the handler, its keys or the named key is
            // missing.
            lock (this)
                return Convert.ToBase64String(handler.Encrypt(getKey(keyName), encoding.GetBytes(text)));
        }

        /// <summary>
        /// Encrypts the profile under the named key. A missing key or a null profile throws before
        /// the file is touched, so a profile that could not be loaded stays as it is.
        /// </summary>
        public void SerializeProfile_CustomEncryption(string keyName, object objProfile, string strPath)
        {
            lock (this)
            {
                if (objProfile == null)
                    throw new ApplicationException("No profile to encrypt for " + strPath);

                handler.Serialize(getKey(keyName), objProfile, strPath);
            }
        }

        /// <summary>
        /// Decrypts the profile under the named key. A missing key, or a file that does not open
        /// under it, throws.
        /// </summary>
        public object DeSerializeProfile_CustomEncryption(string keyName, string strPath)
        {
            lock (this)
                return handler.Deserialize(getKey(keyName), strPath);
        }

        /// <summary>
        /// A null handler, null Keys or an unknown name all give the same ApplicationException,
        /// which EncryptString and the custom-encryption methods pass on to their callers.
        /// </summary>
        private string getKey(string keyName)
        {
            if ((handler == null) || (handler.Keys == null) || !handler.Keys.Contains(keyName))
                throw new ApplicationException("Key " + keyName + " is not loaded.");

            return handler.Keys[keyName];
        }

        #endregion USER_INTERFACE
    }
}
