using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using ZMCfgLib;

namespace GUIFuncLib
{
    public class ActiveLang
    {
        public static string getString(string text)
        {
            return LanguageHandler.LanguageHandler.Instance.getString(text);
        }
    }

    /// <summary>
    /// Appends dated lines to ZMCfgAsstt.log in the executable's folder. The file is opened on the
    /// first line after a Close.
    /// </summary>
    public class ConfigLogger
    {
        public const string STR_LOG_FILE = "ZMCfgAsstt.log";
        private StreamWriter writer = null;

        public void Log(string message)
        {
            lock (this)
            {
                if (writer == null)
                    writer = new StreamWriter(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), STR_LOG_FILE), true);
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
                writer.Flush();
            }
        }

        public void Log(Exception ex, bool blnShowMessage)
        {
            Log(ex.ToString());
            if (blnShowMessage)
                MessageBox.Show(ex.Message);
        }

        public void Throw(Exception ex)
        {
            throw ex;
        }

        public void Close()
        {
            lock (this)
            {
                if (writer != null)
                    writer.Close();
                writer = null;
            }
        }
    }

    /// <summary>
    /// The configuration log and the support-driver file SupportDriver.xml: the devices that the
    /// client supports, each with the installer and uninstaller of its driver, and Committed="1"
    /// once its driver is installed. Its DTD declares the id attribute as ID.
    /// </summary>
    public class Logger
    {
        public const string STR_SUPPORT_DRIVER_FILE = "SupportDriver.xml";
        private static readonly Logger instance = new Logger();
        private ConfigLogger configLogger = new ConfigLogger();
        private XmlDocument supportDriver = null;
        private string supportDriverPath = null;

        public static Logger Instance
        {
            get { return instance; }
        }

        public ConfigLogger ConfigLogger
        {
            get { return configLogger; }
        }

        /// <summary>
        /// Loads the support-driver file of appPath into supportDriver. Returns false, leaving
        /// supportDriver as it was, when the file cannot be loaded.
        /// </summary>
        public bool OpenLog(ref XmlDocument supportDriver, string appPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string path = Path.Combine(appPath, STR_SUPPORT_DRIVER_FILE);
                doc.Load(path);
                supportDriverPath = path;
                supportDriver = this.supportDriver = doc;
                return true;
            }
            catch (Exception ex)
            {
                configLogger.Log(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Saves the support-driver file and lets it go.
        /// </summary>
        public void CloseLog()
        {
            if (supportDriver != null)
                supportDriver.Save(supportDriverPath);
            supportDriver = null;
        }

        public void SetHelpLanguage(string culture, string appPath)
        {
            Settings.Set(appPath, "Help", "Language", culture);
        }

        /// <summary>
        /// Runs exe from the folder dir, with dir as its working folder, waits for it and returns
        /// its exit code.
        /// </summary>
        public int RunProcess(string dir, string exe, string args)
        {
            dir = dir.Replace('\\', Path.DirectorySeparatorChar);
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(dir, exe), args);
            startInfo.WorkingDirectory = dir;
            startInfo.UseShellExecute = false;

            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                configLogger.Log(exe + " " + args + " exited with code " + process.ExitCode);
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Marks the device installed in the support-driver file and saves it.
        /// </summary>
        public void Committed(string deviceId)
        {
            supportDriver.GetElementById(deviceId).SetAttribute("Committed", "1");
            supportDriver.Save(supportDriverPath);
        }
    }

    public delegate void MessageDelegate(string message, int percent);

    public class NetworkAdapter
    {
        public string Name;

        public NetworkAdapter(string name)
        {
            Name = name;
        }
    }

    public class PCCardModem
    {
        public string Name;

        public PCCardModem(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Finds the installed devices and installs or removes the drivers named in the support-driver
    /// file. A driver's cab Drivers\&lt;id&gt;.cab is extracted to Drivers\Temp\&lt;id&gt;, where its
    /// InstallString runs with InstallArg; its UninstallString runs with UninstallArg in the
    /// application folder.
    /// </summary>
    public class DriverHandler
    {
        private const string STR_MODEM_CLASS = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E96D-E325-11CE-BFC1-08002BE10318}";
        private static readonly DriverHandler instance = new DriverHandler();

        public event MessageDelegate MessageOccurred;

        public static DriverHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The network adapters other than loopback, and the modems of the modem device class.
        /// </summary>
        public void GetInstalledDevices(ArrayList adapters, ArrayList modems)
        {
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    adapters.Add(new NetworkAdapter(networkInterface.Description));

            RegistryKey modemClass = Registry.LocalMachine.OpenSubKey(STR_MODEM_CLASS);
            if (modemClass != null)
                foreach (string name in modemClass.GetSubKeyNames())
                    modems.Add(new PCCardModem((string)modemClass.OpenSubKey(name).GetValue("FriendlyName")));
        }

        /// <summary>
        /// A device of the support-driver file whose HardwareName is among the installed names is
        /// selected for a driver update; every other device is offered in the combo box.
        /// </summary>
        public void GetSupportedGPRSDevice(string appPath, ComboBox combo, ArrayList installedNames, XmlDocument supportDriver, ArrayList selectDriver)
        {
            foreach (XmlElement device in supportDriver.GetElementsByTagName("Device"))
            {
                if (installedNames.Contains(device.GetAttribute("HardwareName")))
                    selectDriver.Add(device.GetAttribute("id"));
                else
                    combo.Items.Add(new ListItem(device.GetAttribute("DispName"), device.GetAttribute("id"), combo.Items.Count));
            }
        }

        /// <summary>
        /// The id of the first installed device, or an empty string when none is installed.
        /// </summary>
        public string GetInstalledGPRSDevicebyMelsatia(XmlDocument supportDriver)
        {
            foreach (XmlElement device in supportDriver.GetElementsByTagName("Device"))
                if (device.GetAttribute("Committed") == "1")
                    return device.GetAttribute("id");
            return "";
        }

        /// <summary>
        /// The display names of the devices; an id without an entry gives no name.
        /// </summary>
        public string[] GetDeviceName(string appPath, ArrayList deviceIds, XmlDocument supportDriver)
        {
            ArrayList names = new ArrayList();

            foreach (object deviceId in deviceIds)
            {
                XmlElement device = supportDriver.GetElementById(deviceId.ToString());
                if (device != null)
                    names.Add(device.GetAttribute("DispName"));
            }
            return (string[])names.ToArray(typeof(string));
        }

        /// <summary>
        /// Uninstalls the installed driver of every device whose new driver has just been
        /// extracted, before that new driver is installed.
        /// </summary>
        public void RollBack(string appPath, XmlDocument supportDriver)
        {
            foreach (XmlElement device in supportDriver.GetElementsByTagName("Device"))
                if (device.GetAttribute("Committed") == "1" && Directory.Exists(Path.Combine(appPath, Path.Combine(Path.Combine("Drivers", "Temp"), device.GetAttribute("id")))))
                    uninstall(appPath, device);
        }

        /// <summary>
        /// Waits until no Windows Installer process, to which driver setups hand their work, is
        /// left running.
        /// </summary>
        public void CheckProcessStillRunning()
        {
            while (Process.GetProcessesByName("msiexec").Length > 0)
                Thread.Sleep(500);
        }

        public void InstallSingleDevice(string appPath, XmlDocument supportDriver, string deviceId)
        {
            try
            {
                XmlElement device = findDevice(supportDriver, deviceId);
                string tempPath = Path.Combine(Path.Combine("Drivers", "Temp"), deviceId);

                Cabhandler.Instance.ExtractCab(appPath, Path.Combine("Drivers", deviceId + ".cab"), tempPath);
                onMessage(ActiveLang.getString(CyreZo.CfgAstt.InstDrvFor) + " " + device.GetAttribute("DispName") + "...", 50);
                int exitCode = Logger.Instance.RunProcess(Path.Combine(appPath, tempPath), device.GetAttribute("InstallString"), device.GetAttribute("InstallArg"));
                CheckProcessStillRunning();
                if (exitCode == 0)
                {
                    Logger.Instance.Committed(deviceId);
                    onMessage(ActiveLang.getString(CyreZo.CfgAstt.InstCmpSuccess), 100);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex, false);
            }
        }

        public void UnInstallSingleDevice(string appPath, XmlDocument supportDriver, string deviceId)
        {
            try
            {
                XmlElement device = findDevice(supportDriver, deviceId);

                onMessage(ActiveLang.getString(CyreZo.CfgAstt.UnInstDrv) + " " + device.GetAttribute("DispName"), 50);
                if (uninstall(appPath, device))
                    onMessage(ActiveLang.getString(CyreZo.CfgAstt.UniCmpSuccess), 100);
            }
            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex, false);
            }
        }

        /// <summary>
        /// Runs the device's uninstaller; on exit code 0 the device is no longer committed.
        /// </summary>
        internal bool uninstall(string appPath, XmlElement device)
        {
            int exitCode = Logger.Instance.RunProcess(appPath, device.GetAttribute("UninstallString"), device.GetAttribute("UninstallArg"));
            if (exitCode != 0)
                return false;

            device.SetAttribute("Committed", "0");
            device.OwnerDocument.Save(Path.Combine(appPath, Logger.STR_SUPPORT_DRIVER_FILE));
            return true;
        }

        private XmlElement findDevice(XmlDocument supportDriver, string deviceId)
        {
            XmlElement device = supportDriver.GetElementById(deviceId);
            if (device == null)
                throw new ApplicationException("Device " + deviceId + " has no entry in the support-driver file.");
            return device;
        }

        /// <summary>
        /// Raises MessageOccurred and lets the page repaint before the next step blocks it.
        /// </summary>
        private void onMessage(string message, int percent)
        {
            if (MessageOccurred != null)
                MessageOccurred(message, percent);
            Application.DoEvents();
        }
    }

    public class UninstallationHandler
    {
        private static readonly UninstallationHandler instance = new UninstallationHandler();

        public static UninstallationHandler Instance
        {
            get { return instance; }
        }

        public void UninstallService(string appPath)
        {
            ServiceControlManager.DeleteService(ServiceHandler.STR_SERVICE_NAME);
        }

        /// <summary>
        /// Runs the uninstaller of every committed driver.
        /// </summary>
        public void UninstallDriver(string appPath, XmlDocument supportDriver)
        {
            foreach (XmlElement device in supportDriver.GetElementsByTagName("Device"))
            {
                try
                {
                    if (device.GetAttribute("Committed") == "1")
                        DriverHandler.Instance.uninstall(appPath, device);
                }
                catch (Exception ex)
                {
                    Logger.Instance.ConfigLogger.Log(ex, false);
                }
            }
        }

        /// <summary>
        /// Deletes the folder with all it holds; a failure is logged.
        /// </summary>
        public void DeleteFolder(string path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex, false);
            }
        }

        /// <summary>
        /// Starts the application's uninstaller without waiting for it; a failure is logged.
        /// </summary>
        public void UninstallApplicationOnError(string uninstallerPath)
        {
            try
            {
                Process.Start(uninstallerPath);
            }
            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex, false);
            }
        }
    }

    /// <summary>
    /// Registers the client's Windows service, CyreZoService.exe in the application folder.
    /// </summary>
    public class ServiceHandler
    {
        public const string STR_SERVICE_NAME = "CyreZoService";
        public const string STR_SERVICE_EXE = "CyreZoService.exe";
        private static readonly ServiceHandler instance = new ServiceHandler();

        public static ServiceHandler Instance
        {
            get { return instance; }
        }

        public void InstallSCMService(string appPath)
        {
            ServiceControlManager.CreateService(STR_SERVICE_NAME, Path.Combine(appPath, STR_SERVICE_EXE));
        }
    }

    /// <summary>
    /// Extracts cab files with cabextract.
    /// </summary>
    public class Cabhandler
    {
        private static readonly Cabhandler instance = new Cabhandler();

        public static Cabhandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Extracts appPath\cab into appPath\destination. Returns false, after logging, when the
        /// cab cannot be extracted.
        /// </summary>
        public bool ExtractCab(string appPath, string cab, string destination)
        {
            string cabPath = Path.Combine(appPath, cab).Replace('\\', Path.DirectorySeparatorChar);
            string destinationPath = Path.Combine(appPath, destination).Replace('\\', Path.DirectorySeparatorChar);
            ProcessStartInfo startInfo = new ProcessStartInfo("cabextract", "-q -d \"" + destinationPath + "\" \"" + cabPath + "\"");
            startInfo.UseShellExecute = false;

            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    Logger.Instance.ConfigLogger.Log("Unable to extract " + cabPath + " (cabextract exit code " + process.ExitCode + ")");
                return process.ExitCode == 0;
            }
        }
    }
}
