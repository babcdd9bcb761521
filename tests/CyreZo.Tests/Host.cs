using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using CyreZo;
using GUIFuncLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyreZo.Tests
{
    /// <summary>
    /// A child of a test, started as "mono CyreZo.Tests.exe finish|cancel|wlan-no" in an
    /// application folder of its own: ends the wizard from its last page, or answers No to the
    /// start-up work's WLAN question on a machine without a card; either exits the process.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args[0] == "wlan-no")
            {
                Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", args[1]);
                GUIContext.ShowForm(GUIContext.STR_WELCOME_FORM);
                object context = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(GUIContext));
                Ui.Answer(DialogResult.No, () => Ui.Call(context, "PerformInitialTasks"));
                return 1;
            }

            GUIContext.SelectedDevices.Add("6");
            GUIContext.ShowForm(GUIContext.STR_FINISH_FORM);
            Form finish = Ui.Page(GUIContext.STR_FINISH_FORM);

            if (args[0] == "finish")
            {
                Ui.Field<CheckBox>(finish, "chkRestart").Checked = args.Length > 1;
                Ui.Call(finish, "btnNext_Click");
            }
            else
            {
                GUIContext.AllowReboot = true;
                Ui.Answer(DialogResult.Yes, () => Ui.Call(finish, "btnCancel_Click"));
            }
            return 1;
        }
    }

    /// <summary>
    /// Reflection and message-box helpers for driving the wizard's pages.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Runs the action while answering every message box with the given button; returns the
        /// texts of the boxes shown on this thread.
        /// </summary>
        public static List<string> Answer(DialogResult answer, Action action)
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    if (!box.InvokeRequired)
                        texts.Add((string)box.GetType().GetField("msgbox_text", ALL).GetValue(box));
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        public static Form Page(string name)
        {
            return (Form)((Hashtable)typeof(GUIContext).GetField("forms", ALL).GetValue(null))[name];
        }

        public static bool Shown(string name)
        {
            return Page(name) != null && Page(name).Visible;
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, ALL).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = (target as Type ?? target.GetType()).GetMethod(method, ALL);
            if (info.GetParameters().Length == 2 && args.Length == 0)
                args = new object[] { null, EventArgs.Empty };
            try
            {
                return info.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }

    /// <summary>
    /// The test process as the program sees it: started from the test folder, beside CyreZo.exe
    /// and its data, on a machine of its own (an Ethernet and a WLAN card) with a registry of
    /// its own. Reset lays the shipped data anew and forgets the wizard's pages and choices.
    /// </summary>
    public static class Host
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        public static readonly string Machine = Path.Combine(Path.GetTempPath(), "cyrezo-machine");
        private static readonly string registry = Path.Combine(Path.GetTempPath(), "cyrezo-registry");
        private const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        [DllImport("__Internal")]
        private static extern void mono_runtime_set_main_args(int argc, IntPtr[] argv);

        static Host()
        {
            SetExecutable(Path.Combine(Bin, "CyreZo.exe"));
            MakeMachine(Machine, true);
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", Machine);
            typeof(GUIContext).GetField("execFolder", ALL).SetValue(null, Bin + "/");
        }

        /// <summary>
        /// Application.ExecutablePath, and with it every folder of the program, follows argv[0].
        /// </summary>
        public static void SetExecutable(string path)
        {
            mono_runtime_set_main_args(1, new IntPtr[] { Marshal.StringToHGlobalAnsi(path) });
        }

        public static void MakeMachine(string root, bool withWlan)
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            Directory.CreateDirectory(Path.Combine(root, "proc"));
            File.WriteAllText(Path.Combine(root, "proc/cpuinfo"), "processor\t: 0\ncpu family\t: 6\nmodel\t\t: 15\nmodel name\t: Test\nstepping\t: 2\n\n");
            addCard(root, "eth0", "0a:1b:2c:3d:4e:5f", false);
            if (withWlan)
                addCard(root, "wlan0", "00:11:22:33:44:55", true);
        }

        private static void addCard(string root, string name, string address, bool wireless)
        {
            string card = Path.Combine(root, "sys/class/net/" + name);
            Directory.CreateDirectory(Path.Combine(card, "device"));
            if (wireless)
                Directory.CreateDirectory(Path.Combine(card, "wireless"));
            File.WriteAllText(Path.Combine(card, "type"), "1\n");
            File.WriteAllText(Path.Combine(card, "address"), address + "\n");
        }

        public static void Reset()
        {
            Hashtable forms = (Hashtable)typeof(GUIContext).GetField("forms", ALL).GetValue(null);
            foreach (Form form in forms.Values)
                form.Dispose();
            forms.Clear();

            foreach (string name in new[] { "Profiles", "Drivers" })
                if (Directory.Exists(Path.Combine(Bin, name)))
                    Directory.Delete(Path.Combine(Bin, name), true);
            foreach (string name in new[] { "ZMSettings.xml", "PlgMap.xml", "Collections.dat", "Collections.xml", "driver-runs.log" })
                File.Delete(Path.Combine(Bin, name));
            CopyTree(Path.Combine(Bin, "Shipped"), Bin);

            XmlDocument supportDriver = null;
            Logger.Instance.OpenLog(ref supportDriver, Bin);
            typeof(GUIContext).GetField("supportdriver", ALL).SetValue(null, supportDriver);
            GUIContext.SelectedDevices.Clear();
            GUIContext.UserConfig = GUIContext.IsDriverInstall = GUIContext.AllowReboot = false;
        }

        public static void CopyTree(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// A new application folder: the program, its stand-ins and the shipped data.
        /// </summary>
        public static string NewAppFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cyrezo-app-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string[] program = { ".exe", ".dll", ".config", ".so" };
            foreach (string file in Directory.GetFiles(Bin).Where(f => program.Contains(Path.GetExtension(f)) && !Path.GetFileName(f).StartsWith("xunit") && !Path.GetFileName(f).StartsWith("Microsoft.")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            CopyTree(Path.Combine(Bin, "Shipped"), folder);
            return folder;
        }

        /// <summary>
        /// Runs "mono exe args" in the folder, with &lt;folder&gt;.home and &lt;folder&gt;.registry as
        /// its home and registry, and waits at
        /// most the given seconds, or until done says so; the process is then ended. Returns
        /// its exit code, or null when it was still running.
        /// </summary>
        public static int? Run(string folder, string exe, string args, int seconds, Func<bool> done = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", exe + " " + args);
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.EnvironmentVariables["HOME"] = folder + ".home";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = folder + ".registry";
            start.EnvironmentVariables["MONO_IOMAP"] = "all";

            using (Process process = Process.Start(start))
            {
                DateTime end = DateTime.Now.AddSeconds(seconds);
                while (!process.HasExited && DateTime.Now < end && (done == null || !done()))
                    System.Threading.Thread.Sleep(200);
                if (process.HasExited)
                    return process.ExitCode;
                process.Kill();
                process.WaitForExit();
                return null;
            }
        }

        /// <summary>
        /// Drivers\&lt;id&gt;.cab of the folder, holding setup.sh (the script) and uninstall.sh.
        /// </summary>
        public static void MakeDriverCab(string folder, string id, string setup)
        {
            string source = Path.Combine(Path.GetTempPath(), "cyrezo-cab-" + id);
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(Path.Combine(folder, "Drivers"));
            File.WriteAllText(Path.Combine(source, "setup.sh"), setup);
            File.WriteAllText(Path.Combine(source, "uninstall.sh"), "echo uninstalled " + id + " >> driver-runs.log\n");
            ProcessStartInfo start = new ProcessStartInfo("gcab", "-c \"" + Path.Combine(folder, "Drivers/" + id + ".cab") + "\" setup.sh uninstall.sh");
            start.WorkingDirectory = source;
            start.UseShellExecute = false;
            using (Process gcab = Process.Start(start))
                gcab.WaitForExit();
        }

        /// <summary>
        /// An installer that logs its run and installs its uninstaller as Drivers/&lt;id&gt;/uninstall.sh.
        /// </summary>
        public static string InstallingSetup(string id)
        {
            return "echo installed " + id + " >> ../../../driver-runs.log\nmkdir -p ../../" + id + " && cp uninstall.sh ../../" + id + "/\n";
        }

        /// <summary>
        /// The configuration log of the folder; empty when nothing was logged.
        /// </summary>
        public static string Log(string folder)
        {
            string path = Path.Combine(folder, ConfigLogger.STR_LOG_FILE);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static string Committed(string folder, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, Logger.STR_SUPPORT_DRIVER_FILE));
            return doc.GetElementById(id).GetAttribute("Committed");
        }

        public static string Settings(string folder, string section, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, "ZMSettings.xml"));
            XmlElement element = doc.DocumentElement[section];
            return element == null ? null : element.GetAttribute(name);
        }
    }
}
