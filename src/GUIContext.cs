/*
 * Drives the configuration wizard. Main reads the command-line switches and does one of two
 * things: under "/s" it runs an uninstall, driver or quick-install step, and otherwise it starts a
 * GUIContext with a culture taken from a three-letter language code. The static constructor opens
 * the support-driver log before Main runs, so every path shares one log, one table of pages and
 * one list of selected devices. The instance constructor shows the welcome page and starts a
 * worker thread. That thread applies WLAN settings, moves the profiles from the temporary key to
 * the application-data key, encrypts the prerequisites file and creates shortcuts. Both close
 * methods end the process with Environment.Exit.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Globalization;
using Microsoft.Win32;

using ZMCfgLib;
using ZMUtilities;
using GUIFuncLib;

namespace CyreZo
{
    public class GUIContext : ApplicationContext
    {
        /// <summary>
        /// Keys of the forms table. ShowForm builds a page only for one of these eight names and
        /// throws for any other.
        /// </summary>
        internal const string STR_WELCOME_FORM = "FrmWelcome";
        internal const string STR_DEVICES_FORM = "FrmDevices";
        internal const string STR_PROFILES_FORM = "FrmProfiles";
        internal const string STR_STDAPPS_FORM = "FrmStdApps";
        internal const string STR_DRVINS_FORM = "FrmDriverInstall";
        internal const string STR_FINISH_FORM = "FrmFinish";
        internal const string STR_USERDETAIL_FORM = "FrmUserDetail";
        internal const string STR_DIALAC_FORM = "FrmDialAcnt";

        /// <summary>
        /// Given 350 empty slots by PerformInitialTasks.
        /// </summary>
        private ProfileCollection[] collectionOfProfiles = null;

        /// <summary>
        /// Encryption session shared by the encryption steps. SetEncryptionOnProfiles assigns it,
        /// PerformInitialTasks closes and clears it, and SetEncryptionOnHealthCheck fills it again
        /// and clears it once it is done.
        /// </summary>
        private InstallerEncDecHandler objEncDecHandler = null;

        internal static DialUpDetail srctDialUp;
        /// <summary>
        /// Pages created by ShowForm, keyed by the STR_ names. Each page is built once and reused
        /// until CloseZMCfgAsstt closes them all and clears the table.
        /// </summary>
        private static Hashtable forms;
        /// <summary>
        /// Devices picked in the wizard. A non-empty list on a close that is not a cancel is what
        /// leads CloseZMCfgAsstt to RebootMachine.
        /// </summary>
        private static ArrayList selectedDevs;
        private static bool blnDriverInstall = false;
        private static string applicationPath = null;
        private static bool userConfig = false;
        /// <summary>
        /// Filled by Logger.OpenLog through its ref argument and exposed read-only as
        /// SupportDriver.
        /// </summary>
        private static XmlDocument supportdriver;
        public static string companyName = null;
        private static string installedgprsdriverId = null;
        private static bool blnAllowReboot = false;
        private Thread thrd;
        private static string execFolder;

        /// <summary>
        /// Recomputed from the executable's folder on every read and stored in applicationPath,
        /// which the encryption methods read directly. The static constructor's first read fills
        /// that field before any instance exists. The setter discards its value.
        /// </summary>
        internal static string ApplicationPath
        {
            get
            {
                applicationPath = Path.GetDirectoryName(Application.ExecutablePath);
                return GUIContext.applicationPath;
            }
            set { }
        }

        internal static bool UserConfig
        {
            get { return GUIContext.userConfig; }
            set { GUIContext.userConfig = value; }
        }

        internal static ArrayList SelectedDevices
        {
            get { return selectedDevs; }
            set { selectedDevs = value; }
        }

        internal static bool IsDriverInstall
        {
            get { return GUIContext.blnDriverInstall; }
            set { GUIContext.blnDriverInstall = value; }
        }

        internal static XmlDocument SupportDriver
        {
            get { return GUIContext.supportdriver; }
        }

        internal static string InstalledGPRSDriverId
        {
            get { return GUIContext.installedgprsdriverId; }
            set { GUIContext.installedgprsdriverId = value; }
        }

        internal static bool AllowReboot
        {
            get { return GUIContext.blnAllowReboot; }
            set { GUIContext.blnAllowReboot = value; }
        }

        /// <summary>
        /// Runs once, before the first use of any static member of GUIContext, which includes Main
        /// itself. A failure here therefore ends the program before Main's own try block is
        /// entered.
        /// </summary>
        static GUIContext()
        {
            try
            {
                selectedDevs = new ArrayList();
                forms = new Hashtable();
                GUIContext.AllowReboot = false;

                // The log is opened first because the pages, the worker thread and Main's argument
                // logging all write through Logger.Instance.
                if (!Logger.Instance.OpenLog(ref supportdriver, ApplicationPath))
                {
                    Logger.Instance.ConfigLogger.Log("SupportDriver Not opened correctly.");
                    Logger.Instance.ConfigLogger.Throw(new ApplicationException("SupportDriverError"));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The culture string goes straight to CultureInfo, so a name it does not know throws from
        /// here. Main passes only "en", "es" or "it".
        /// </summary>
        public GUIContext(string culture, bool isSilent)
        {
            // With "uu" no culture is set, no page is shown, no worker thread starts and no
            // service is installed.
            if (culture == "uu")
            {
                try
                {
                   
                }
                catch (Exception)
                {
                  
                }
            }
            else
            {
                // The culture is set on this UI thread only, and the LanguageHandler gets it.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);

                LanguageHandler.LanguageHandler.Instance.SelectedCulture = Thread.CurrentThread.CurrentUICulture;

                // In silent mode no welcome page exists, so ShowQuestion falls back to asking on
                // the worker thread itself.
                if (!isSilent)
                    ShowForm(STR_WELCOME_FORM);

                // Profile re-encryption, WLAN setup and shortcut creation run on a background
                // thread, started once the welcome form is shown so that the WLAN question can be
                // shown on this thread through that form. The culture set above is not seen by it.
                thrd = new Thread(new ThreadStart(PerformInitialTasks));
                thrd.Start();

                // Runs on this thread while the worker's tasks are under way, with no ordering
                // between the two.
                ServiceHandler.Instance.InstallSCMService(GUIContext.ApplicationPath);

                Logger.Instance.SetHelpLanguage(culture, ApplicationPath);

                // Silent mode gives the worker 25 seconds and then ends the process with code 0,
                // whatever state the worker has reached. The constructor does not return, so
                // Application.Run never starts its message loop.
                if (isSilent)
                {
                    Thread.Sleep(25000);
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// The order matters. The WLAN question comes first so that a No answer stops everything
        /// before any profile file is touched, and the profiles are handled before the
        /// prerequisites file because the shared handler is reopened in a different mode between
        /// them.
        /// </summary>
        private void PerformInitialTasks()
        {
            bool bSCMServiceExists = false;

            collectionOfProfiles = new ProfileCollection[350];

            bSCMServiceExists = false;

            if (bSCMServiceExists)
            {
                UninstallationHandler.Instance.UninstallApplicationOnError(Path.Combine(ApplicationPath, @"Uninstall.exe"));
                CloseZMConfigAsst();
            }
            else
            {
                // A true result means the user answered No to continuing, so the application
                // uninstalls itself and exits. The process is ended outright: the pages cancel
                // every close request, so Application.Exit would leave them open.
                bSCMServiceExists = SetWLANSettings();
                if (bSCMServiceExists)
                {
                    UninstallationHandler.Instance.UninstallApplicationOnError(Path.Combine(ApplicationPath, @"Uninstall.exe"));
                    CloseZMConfigAsst();
                }
                else
                {
                    // Leaves objEncDecHandler assigned and open. The two lines below depend on
                    // that.
                    SetEncryptionOnProfiles();
                    // The shared handler is closed and cleared here so that
                    // SetEncryptionOnHealthCheck re-initialises and reopens it with false rather
                    // than reusing the profile-mode session.
                    objEncDecHandler.Close();
                    objEncDecHandler = null;
                    
                    SetEncryptionOnHealthCheck();

                    // The shortcuts are created only after both encryption steps have returned.
                    CreateShortCuts(true);
                }
            }
        }

        /// <summary>
        /// Pages are created lazily and kept in forms, so a page hidden by HideForm keeps its state
        /// when it is shown again. An unknown name throws before anything is added to the table.
        /// </summary>
        internal static void ShowForm(string formName)
        {
            if (!forms.Contains(formName))
            {
                Form frm;

                if (formName == STR_DEVICES_FORM)
                    frm = new FrmDevices();
                else if (formName == STR_PROFILES_FORM)
                    frm = new FrmProfiles();
                else if (formName == STR_STDAPPS_FORM)
                    frm = new FrmStdApps();
                else if (formName == STR_DRVINS_FORM)
                    frm = new FrmDriverInstall();
                else if (formName == STR_FINISH_FORM)
                    frm = new FrmFinish();
                else if (formName == STR_WELCOME_FORM)
                    frm = new FrmWelcome();
                else if (formName == STR_USERDETAIL_FORM)
                    frm = new FrmUserDetail();
                else if (formName == STR_DIALAC_FORM)
                    frm = new FrmDialAcnt();
                else
                    throw new ApplicationException("Invalid name of form.");

                forms.Add(formName, frm);
            }
            ((Form)forms[formName]).Show();
        }

        /// <summary>
        /// A name that was never shown is ignored.
        /// </summary>
        internal static void HideForm(string formName)
        {
            if (forms.Contains(formName))
                ((Form)forms[formName]).Hide();
        }

        /// <summary>
        /// Quick exit: it closes the logs and ends the process, but closes no pages and does not
        /// call SavePlgMapEntry. If closing a log throws, the empty catch swallows it and the
        /// method returns without exiting.
        /// </summary>
        internal static void CloseZMConfigAsst()
        {
            try
            {
                Logger.Instance.CloseLog();
                Logger.Instance.ConfigLogger.Close();
                Environment.Exit(0);
            }
            catch {}
        }
        
        /// <summary>
        /// Shutdown path. It closes every page, calls SavePlgMapEntry, closes both logs, waits
        /// three seconds and then deletes Drivers/Temp recursively. The finally block runs even
        /// when one of these steps throws, so the reboot check and the exit always happen. A reboot
        /// is attempted only when cancel is false and at least one device is selected, and
        /// RebootMachine then also requires AllowReboot.
        /// </summary>
        internal static void CloseZMCfgAsstt(bool cancel)
        {
            try
            {
               
                if (forms != null)
                {
                    // An exception from any page's Close skips everything after it in the try
                    // block, including the save and the log close. The finally block still runs.
                    foreach (string key in forms.Keys)
                        ((Form)forms[key]).Close();

                    forms.Clear();
                }

                ZMCfgHandler.Instance.SavePlgMapEntry();
                Logger.Instance.CloseLog();
                Logger.Instance.ConfigLogger.Close();
                Thread.Sleep(3000);
                if (Directory.Exists(Path.Combine(ApplicationPath, "Drivers/Temp")))
                    Directory.Delete(Path.Combine(ApplicationPath, "Drivers/Temp"), true);
            }
            catch (Exception)
            {
                //suppress exception
            }
            finally
            {
                // Example: a finished run with two selected devices and AllowReboot set reboots.
                // The same run with cancel true, or with an empty device list, only exits.
                if (!cancel && selectedDevs != null && selectedDevs.Count > 0)
                    RebootMachine();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Yes leads to CloseZMCfgAsstt(true), which exits without rebooting. No leaves the wizard
        /// as it was. companyName is set outside this class, and if it is null it is joined into
        /// the prompt and the title as empty text.
        /// </summary>
        internal static void CancelInstallation()
        {
            DialogResult drResult = MessageBox.Show(LanguageHandler.LanguageHandler.Instance.getString(CfgAstt.CancelConfig) + GUIContext.companyName + "?", GUIContext.companyName + LanguageHandler.LanguageHandler.Instance.getString(CfgAstt.CfgAsttTitle), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (drResult == DialogResult.Yes)
            {
                try
                {
                    CloseZMCfgAsstt(true);
                }
                catch (Exception iex)
                {
                    Logger.Instance.ConfigLogger.Log(iex, false);
                }
            }
        }

        /// <summary>
        /// Does nothing unless AllowReboot is set. Any error from the reboot request is dropped,
        /// and the callers shown here then exit the process anyway.
        /// </summary>
        internal static void RebootMachine()
        {
            try
            {
                if (GUIContext.AllowReboot)
                    WinController.ExitWindows(RestartOptions.Reboot, true);
            }
            catch (Exception)
            {
                //suppress exception
            }
        }

        /// <summary>
        /// A single-threaded apartment is needed for the Windows Forms dialogs and for the COM
        /// shell object that Link uses to create shortcuts.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Root for the Profiles folder walked by EncryptProfiles and DecryptProfiles. The
                // other file paths use ApplicationPath, the executable's own folder.
                execFolder = AppDomain.CurrentDomain.BaseDirectory;

                if (args != null)
                    if (args.Length > 0)
                    {
                        string strsilent, strdrv;

                        // Every argument is logged before any of them is parsed.
                        for (int iLoop = 0; iLoop < args.Length; iLoop++)
                            Logger.Instance.ConfigLogger.Log("Argument " + iLoop + "=" + args[iLoop]);
                        
                        // In "/s" mode args[1] selects the action and is read without a length
                        // check. A lone "/s" therefore throws here and ends in the two message
                        // boxes of the outer catch.
                        if (args[0].ToLower() == "/s")
                        {
                            if (args[1].ToLower() == "/u")
                            {
                                // Uninstall switch: it removes the Run entry and the shortcuts,
                                // then runs the driver dialog, passing args[2] when there is one.
                                RemoveStartupKey();

                                CreateShortCuts(false);

                                // Opens the log again, although the static constructor has already
                                // opened it once.
                                Logger.Instance.OpenLog(ref supportdriver, ApplicationPath);

                                if (args.Length >= 3)
                                {
                                    strdrv = args[2];
                                    FrmDrvProcess objDrvProcess = new FrmDrvProcess(strdrv);
                                    objDrvProcess.ShowDialog();
                                }
                                else
                                {
                                    try
                                    {
                                        FrmDrvProcess objDrvProcess = new FrmDrvProcess();
                                        objDrvProcess.ShowDialog();
                                    }
                                    catch (Exception ex)
                                    {
                                        System.Windows.Forms.MessageBox.Show(ex.ToString());
                                        Logger.Instance.ConfigLogger.Log(ex, false);
                                    }
                                }
                            }
                            else if (args[1].ToLower() == "/i")
                            {
                                // "/s /i" with fewer than three arguments opens the log and does
                                // nothing more.
                                Logger.Instance.OpenLog(ref supportdriver, ApplicationPath);
                                if (args.Length >= 3)
                                {
                                    strsilent = args[2];
                                    FrmDrvProcess objDrvProcess = new FrmDrvProcess(strsilent, 1);
                                    objDrvProcess.ShowDialog();
                                }
                            }
                            else if (args[1].ToLower() == "/qi")
                            {
                                // Quick install needs four arguments: args[2] is the product key
                                // and args[3] the e-mail domain. The silent GUIContext that
                                // follows ends the process from inside its constructor.
                                QuickInstallation objQuickInstallation = new QuickInstallation();
                                objQuickInstallation.ProductKey = args[2];
                                objQuickInstallation.EmailSuffix = args[3];
                                objQuickInstallation.StartInstallation();
                                objQuickInstallation = null;

                                Application.Run(new GUIContext("en", true));
                                CloseZMConfigAsst();
                            }

                        }
                        else
                        {
                            string culture;
                            // The match is case-sensitive and covers only three codes. "ESN" gives
                            // "es", while "esn" or any other value gives "en".
                            if (args[0] == "ENU" || args[0] == "ESN" || args[0] =="ITA")
                            {
                                switch (args[0])
                                {
                                    case "ENU":
                                        culture = "en";
                                        break;
                                    case "ESN":
                                        culture = "es";
                                        break;
                                    case "ITA":
                                        culture = "it";
                                        break;

                                    default:
                                        culture = "en";
                                        break;
                                }
                            }
                            else
                                culture = "en";

                            Application.Run(new GUIContext(culture, false));
                        }
                    }
                    else
                        Application.Run(new GUIContext("en", false));

            }
            catch (Exception ex)
            {
                // Catches failures from the switch handling and from the constructors. Exceptions
                // thrown later on the worker thread do not reach it.
                MessageBox.Show(ex.Message +  Environment.NewLine + ex.StackTrace);
                MessageBox.Show("Unable to run application.", "CyreZo Configuration Assistant");
            }
        }
        
        /// <summary>
        /// Removes the machine-wide Run entry named "CyreZo". A missing key, missing rights or a
        /// missing value are all silently ignored.
        /// </summary>
        private static void RemoveStartupKey()
        {
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey key2 = localMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                if (key2.GetValue("CyreZo") != null)
                    key2.DeleteValue("CyreZo");
                key2.Close();
            }
            catch (Exception)
            {
            }
        
        }

        /// <summary>
        /// The type is chosen from the last path segment, after a backslash or a slash, prefixed
        /// with a backslash. For example, "...\Profiles\Predefined\GPRS" or ".../Predefined/GPRS"
        /// gives "\GPRS", which maps to Gen25NetworkProfile. Unknown names, and any name not
        /// written in upper case, fall back to the base Profile type.
        /// </summary>
        private Type profileType(string fileEntry)
        {
            Type tyProfileType = typeof(ZMCfgLib.Profile);
            // A path with no separator is taken whole as the segment.
            string strConnectionType = @"\" + fileEntry.Substring(fileEntry.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

            try
            {
                switch (strConnectionType)
                {
                    case @"\DIALUP":
                        tyProfileType = typeof(ZMCfgLib.DialupProfile);
                        break;

                    // EDGE and GPRS share one profile type, as DIALUP and PHS do.
                    case @"\EDGE":
                        tyProfileType = typeof(ZMCfgLib.Gen25NetworkProfile);
                        break;

                    case @"\GPRS":
                        tyProfileType = typeof(ZMCfgLib.Gen25NetworkProfile);
                        break;

                    case @"\LAN":
                        tyProfileType = typeof(ZMCfgLib.LANProfile);
                        break;

                    case @"\PHS":
                        tyProfileType = typeof(ZMCfgLib.DialupProfile);
                        break;

                    case @"\UMTS":
                        tyProfileType = typeof(ZMCfgLib.Gen3NetworkProfile);
                        break;

                    case @"\WLAN":
                        tyProfileType = typeof(ZMCfgLib.WLANProfile);
                        break;
                }
            }
            catch (Exception)
            {
                tyProfileType = typeof(ZMCfgLib.Profile);

            }

            return tyProfileType;

        }

        /// <summary>
        /// Opens the shared handler with false, where the profiles used true, encrypts
        /// ZMPrerequisites.xml with KeyForAppData and closes the handler again. Errors are shown in
        /// a message box from the calling worker thread and are not logged.
        /// </summary>
        private void SetEncryptionOnHealthCheck()
        {
            try
            {
                if (objEncDecHandler == null)
                {
                    objEncDecHandler = InstallerEncDecHandler.Instance;
                    objEncDecHandler.InitializeHandler();
                }
                if (!objEncDecHandler.IsOpen)
                    objEncDecHandler.Open(applicationPath, false);
               
                EncryptData("KeyForAppData");
                // EncryptData reports its own errors and returns normally, so the handler is
                // closed here even when encryption failed.
                objEncDecHandler.Close();
                objEncDecHandler = null;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        
        }
        /// <summary>
        /// Reads all of ZMPrerequisites.xml in applicationPath, encrypts the text under strKey as
        /// ASCII and writes the result back in place, followed by a newline. It expects the file to
        /// hold plain text. A failure while reading or encrypting leaves the file untouched,
        /// because the writer is opened only after encryption succeeds.
        /// </summary>
        private void EncryptData(string strKey)
        {
            StreamReader objSReader ;
            string strPrerequisites = "";
            try
            {
               objSReader= new StreamReader(applicationPath + "\\ZMPrerequisites.xml");
               strPrerequisites = objSReader.ReadToEnd();
               objSReader.Close();
                

                string encrypteddata = objEncDecHandler.EncryptString(strKey, strPrerequisites, Encoding.ASCII);
                StreamWriter objSWriter = new StreamWriter(applicationPath + "\\ZMPrerequisites.xml");
                objSWriter.WriteLine(encrypteddata);
                objSWriter.Close();
                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
       
        }
        /// <summary>
        /// Re-keys every profile in three steps. Each file is decrypted with KeyForTempUse and
        /// saved as plain XML, then GenerateLocalEncryptedCollections runs on the application
        /// folder, and after a one-second pause every file is loaded as plain XML and encrypted
        /// with KeyForAppData. The last step depends on the first, since LoadProfile reads only the
        /// plain form. An error that escapes is logged and the remaining steps are skipped.
        /// </summary>
        private void SetEncryptionOnProfiles()
        {

            try
            {
                // The handler is assigned before Open is called, so PerformInitialTasks can still
                // close it if opening throws.
                objEncDecHandler = InstallerEncDecHandler.Instance;

                if (!objEncDecHandler.IsOpen)
                    objEncDecHandler.Open(applicationPath, true);
                DecryptProfiles("KeyForTempUse");
                objEncDecHandler.GenerateLocalEncryptedCollections(applicationPath);
                System.Threading.Thread.Sleep(1000);
                EncryptProfiles("KeyForAppData");

            }

            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex.Message);
            }
        }
        /// <summary>
        /// Walks Profiles under execFolder two levels deep. The first level is reduced to
        /// Predefined or UserDefined, the second picks the profile type from the folder name, and
        /// each *.xml file there is loaded as plain XML and written back encrypted under strKey. A
        /// file that fails is logged and skipped. Directory errors are rethrown to
        /// SetEncryptionOnProfiles.
        /// </summary>
        private void EncryptProfiles(string strKey)
        {
            string[] strTypeDirs, strFilesDir, dir;
            string strBaseDir;
            strBaseDir = null;
            Type tyProfileType;
            Profile profTemp = null;
            try
            {
                dir = Directory.GetDirectories(System.IO.Path.Combine(execFolder, "Profiles"));
                for (int k = 0; k < dir.Length; k++)
                {
                    // Example: "...\Profiles\UserDefined" gives "UserDefined", so the combine
                    // below rebuilds that same folder. A first-level folder whose path contains
                    // neither name gives null, and Path.Combine then throws, which ends the whole
                    // walk.
                    strBaseDir = getBaseDirectoryName(dir[k]);
                    strTypeDirs = Directory.GetDirectories(System.IO.Path.Combine(
                        System.IO.Path.Combine(execFolder, "Profiles"),
                        strBaseDir));

                    for (int i = 0; i < strTypeDirs.Length; ++i)
                    {
                        tyProfileType = profileType(strTypeDirs[i]);

                        // strTypeDirs[i] is already a full path, so Path.Combine returns it unchanged
                        // and the base folders combined before it have no effect.
                        strFilesDir = Directory.GetFiles(System.IO.Path.Combine(
                            System.IO.Path.Combine(
                            System.IO.Path.Combine(execFolder, "Profiles")
                            , strBaseDir), strTypeDirs[i]), "*.xml");
                        for (int j = 0; j < strFilesDir.Length; ++j)
                        {
                            try
                            {
                                profTemp = LoadProfile(strFilesDir[j], tyProfileType);
                                objEncDecHandler.SerializeProfile_CustomEncryption(strKey, profTemp, strFilesDir[j]);
                            }

                            catch (Exception ex)
                            {
                                Logger.Instance.ConfigLogger.Log(ex.Message);
                            }
                        }


                    }
                }

            }

            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The same walk as EncryptProfiles, in the other direction. Each file is read through the
        /// handler's decryption under strKey, and SaveProfile writes it back over the same path as
        /// plain UTF-8 XML. A file that fails to decrypt is logged and left as it was.
        /// </summary>
        private void DecryptProfiles(string strKey)
        {
            string[] strTypeDirs, strFilesDir, dir;
            string strBaseDir;
            strBaseDir = null;
            Type tyProfileType;
            Profile profTemp = null;
            try
            {
                dir = Directory.GetDirectories(System.IO.Path.Combine(execFolder, "Profiles"));
                for (int k = 0; k < dir.Length; k++)
                {
                    strBaseDir = getBaseDirectoryName(dir[k]);
                    strTypeDirs = Directory.GetDirectories(System.IO.Path.Combine(
                        System.IO.Path.Combine(execFolder, "Profiles"),
                        strBaseDir));

                    for (int i = 0; i < strTypeDirs.Length; ++i)
                    {
                        tyProfileType = profileType(strTypeDirs[i]);

                        strFilesDir = Directory.GetFiles(System.IO.Path.Combine(
                            System.IO.Path.Combine(
                            System.IO.Path.Combine(execFolder, "Profiles")
                            , strBaseDir), strTypeDirs[i]), "*.xml");
                        for (int j = 0; j < strFilesDir.Length; ++j)
                        {
                            try
                            {
                                // A result that is not a Profile throws InvalidCastException,
                                // which is logged, and the file is not rewritten.
                                profTemp = (ZMCfgLib.Profile)(objEncDecHandler.DeSerializeProfile_CustomEncryption(strKey, strFilesDir[j]));
                                SaveProfile(strFilesDir[j], profTemp, false);
                            }

                            catch (Exception ex)
                            {
                                Logger.Instance.ConfigLogger.Log(ex.Message);
                            }
                        }


                    }
                }

            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Predefined is tested first, so a path containing both names maps to Predefined. The
        /// match must start after position 0, which holds for the rooted paths GetDirectories
        /// returns. The test is case-sensitive, and the result is null when neither name appears.
        /// </summary>
        private string getBaseDirectoryName(string strPath)
        {
            string strValue = null;
            try
            {
                if (strPath.IndexOf("Predefined") > 0)
                    strValue = "Predefined";

                else if (strPath.IndexOf("UserDefined") > 0)
                    strValue = "UserDefined";
            }

            catch (Exception)
            {
                // Reached only when strPath is null, and then gives an empty string.
                strValue = "";
            }

            return strValue;
        }
        /// <summary>
        /// Deserialises a plain profile file as objType. Once the reader has been opened, any
        /// failure returns null instead of throwing.
        /// </summary>
        private Profile LoadProfile(string strPath, Type objType)
        {
            XmlTextReader objReader = null;
            XmlSerializer lxmlSerializer;
            Profile lProfile = null;
            try
            {
                objReader = new XmlTextReader(strPath);
                // With no resolver, external resources referenced by the file are not fetched.
                objReader.XmlResolver = null;
                lxmlSerializer = new XmlSerializer(objType);
                lProfile = (Profile)lxmlSerializer.Deserialize(objReader);
                objReader.Close();
            }
            catch (Exception)
            {
                objReader.Close();
            }
            return lProfile;
        }
        /// <summary>
        /// With blnIsNew false, strPath is the file to overwrite. With true it is a folder and the
        /// file is named after the profile, so a folder plus a profile named "Home" gives
        /// "Home.xml" inside that folder. Errors close the writer and are rethrown.
        /// </summary>
        private void SaveProfile(string strPath, Profile objProfile, bool blnIsNew)
        {
            XmlTextWriter objXmlWriter = null;
            try
            {
                if (!blnIsNew)
                    objXmlWriter = new XmlTextWriter(strPath, Encoding.UTF8);
                else
                    objXmlWriter = new XmlTextWriter(  Path.Combine(strPath, objProfile.Name + ".xml"), Encoding.UTF8);

                // The serializer is built from the runtime type, so the fields of a subclass such
                // as WLANProfile are written as well.
                XmlSerializer objXmlSerializer = new XmlSerializer(objProfile.GetType());

                objXmlSerializer.Serialize(objXmlWriter, objProfile);

                objXmlWriter.Close();
            }
            catch (Exception)
            {
                if (objXmlWriter != null)
                    objXmlWriter.Close();
                throw;
            }
        }

        /// <summary>
        /// Creates the shortcuts, or with false removes them, on the desktop and in the Start menu
        /// Programs folder. Both point to CyreZo.exe beside this assembly, and their name
        /// includes the assembly version, so a shortcut made by a different build is neither found
        /// nor removed. All errors are ignored.
        /// </summary>
        private static void CreateShortCuts(bool bCreate)
        {
            
            try
            {
                // The target is the executable beside this assembly, not the current directory.
                string targetLink = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\CyreZo.exe";
                Link.Update(Environment.SpecialFolder.DesktopDirectory, targetLink, "CyreZo ver " + Assembly.GetExecutingAssembly().GetName().Version, bCreate);
                Link.Update(Environment.SpecialFolder.Programs, targetLink, "CyreZo ver " + Assembly.GetExecutingAssembly().GetName().Version, bCreate);
            }


            catch {}
        }


        /// <summary>
        /// Returns true only when a question was shown and answered No. Settings that apply, or a
        /// Yes answer, return false and the wizard goes on. The question is asked when
        /// setWLANSetting returns false or throws, and when it throws the exception is logged after
        /// the answer is given.
        /// </summary>
        private bool SetWLANSettings()
        {
            bool bExitConfig = false;

            DialogResult drCard;
            bool bExists = false;
            drCard = DialogResult.None;
            try
            {
                bExists = ZeroConfigSettings.setWLANSetting();
                // Logged at verbose level whatever setWLANSetting returned.
                BugsHandler.Instance.Log(LogInfoLevel.VERBOSE, "ZeroConfigSettings.SetWLANSettings()", GetType().Namespace);
                if (!bExists)
                    drCard = ShowQuestion("WLAN card is not present. Are you sure youn want to continue");

            }
            catch (Exception ex)
            {
                drCard = ShowQuestion("Unable to apply WLAN settings. Are you sure youn want to continue.");

                BugsHandler.Instance.Log(ex, GetType().Namespace);
            }
            if (drCard != DialogResult.None)
            {
                if (drCard == DialogResult.No)
                {
                    bExitConfig = true;
                }
            }

            return bExitConfig;
        }

        /// <summary>
        /// Shows a Yes/No question. While the welcome form exists, the box is shown on that form's
        /// thread, the wizard's, so that no two threads draw at once; without it (silent mode) the
        /// box is shown on the calling thread.
        /// </summary>
        private static DialogResult ShowQuestion(string text)
        {
            Func<DialogResult> ask = () => MessageBox.Show(text, CfgAstt.CfgAsttTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            Form welcome = (Form)forms[STR_WELCOME_FORM];
            // Invoke blocks the worker until the user answers. The page is already in forms
            // because the constructor calls ShowForm before it starts the thread.
            return welcome == null ? ask() : (DialogResult)welcome.Invoke(ask);
        }

        /// <summary>
        /// Writes the command to commandLine.bat in the current working directory, replacing any
        /// earlier copy, and runs it without a window. After at most 25 seconds the Process object
        /// is released; this does not stop a batch that is still running.
        /// </summary>
        private void RunProcess(string commandLine)
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            FileInfo objFileInfo = new FileInfo("commandLine.bat");

            StreamWriter sWriter = objFileInfo.CreateText();
            sWriter.WriteLine(commandLine);
            sWriter.Write(sWriter.NewLine);
            sWriter.Flush();
            sWriter.Close();

            startInfo.FileName = "commandLine.bat";
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();

            //Wait for process to end      
            process.WaitForExit(25000);
            process.Close();
        }

        /// <summary>
        /// Works like SetWLANSettings, with iRes telling the cases apart: 1 asks about a missing
        /// card and 0 about settings that failed. A false result with any other code asks nothing
        /// and returns false. These boxes are shown on the calling thread, and the exception text
        /// is put in front of the question.
        /// </summary>
        private bool SetLANSettings()
        {
            int iRes = 0;
            bool bExitConfig = false;
            DialogResult drCard;
            bool bExists = false;
            drCard = DialogResult.None;
            try
            {
                bExists = ZeroConfigSettings.enable802LANSetting(true, ref iRes);
                if (!bExists)
                    if (iRes == 1)
                        drCard = MessageBox.Show("LAN card is not present. Are you sure youn want to continue", CfgAstt.CfgAsttTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    else if (iRes == 0)
                        drCard = MessageBox.Show("Unable to apply 802 LAN settings. Are you sure youn want to continue", CfgAstt.CfgAsttTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            catch (Exception ex)
            {
                drCard = MessageBox.Show(ex + "Unable to apply LAN settings. Are you sure youn want to continue.", CfgAstt.CfgAsttTitle,
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                BugsHandler.Instance.Log(ex, GetType().Namespace);
            }
            if (drCard != DialogResult.None)
            {
                if (drCard == DialogResult.No)
                {
                    bExitConfig = true;
                }
            }

            return bExitConfig;
        }
    }
}
