/*
 * Tests the program's command-line modes and its single-device driver dialog, each against a fresh
 * application folder or the shared Host.Bin folder. Every test starts from Host.Reset and English
 * as the selected culture. Runs that go through Host.Run are judged by their exit code and by the
 * files, log, registry folders and settings they leave behind. runDrvProcess collects the progress
 * messages a FrmDrvProcess dialog raises through DriverHandler, and writeRegistryValues seeds
 * registry keys as folders for those runs to read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GUIFuncLib;
using Xunit;

namespace CyreZo.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset and culture run before each
        /// one; the English culture is needed because the message assertions compare English text.
        /// </summary>
        public CommandLineTests()
        {
            Host.Reset();
            LanguageHandler.LanguageHandler.Instance.SelectedCulture = new CultureInfo("en");
        }

        /// <summary>
        /// Records each progress message as "percent message", for example "50 Uninstalling
        /// drivers... Sony Ericsson WLAN PC Card", while the dialog runs; the handler is removed in
        /// finally because DriverHandler.Instance outlives the test and would otherwise keep
        /// filling this list later.
        /// </summary>
        private static List<string> runDrvProcess(FrmDrvProcess dialog)
        {
            List<string> messages = new List<string>();
            MessageDelegate record = (message, percent) => messages.Add(percent + " " + message);
            DriverHandler.Instance.MessageOccurred += record;
            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                DriverHandler.Instance.MessageOccurred -= record;
            }
            return messages;
        }

        /// <summary>
        /// A registry key is kept as a folder named by its path, with its values wrapped in a
        /// values root inside values.xml; the uninstall test reads that same file back to check the
        /// value is gone.
        /// </summary>
        private static void writeRegistryValues(string registry, string key, string values)
        {
            Directory.CreateDirectory(Path.Combine(registry, key));
            File.WriteAllText(Path.Combine(registry, key, "values.xml"), "<values>" + values + "</values>");
        }

        [Fact]
        public void Uninstall_RemovesStartupEntryShortcutServiceDriversAndTheApplicationFolder()
        {
            string app = Host.NewAppFolder();
            // The run log sits beside the application folder, not in it, because the uninstall
            // deletes the folder and the log must survive for the assertion.
            string runs = app + ".runs";
            Directory.CreateDirectory(Path.Combine(app, "Drivers/6"));
            File.WriteAllText(Path.Combine(app, "Drivers/6/uninstall.sh"), "echo uninstalled 6 >> " + runs + "\n");
            // Adds Committed="1" to driver 6's entry in SupportDriver.xml; the test expects
            // exactly this committed driver's uninstall script to run.
            File.WriteAllText(Path.Combine(app, "SupportDriver.xml"), File.ReadAllText(Path.Combine(app, "SupportDriver.xml")).Replace("Drivers/6/uninstall.sh\"", "Drivers/6/uninstall.sh\" Committed=\"1\""));
            writeRegistryValues(app + ".registry", "LocalMachine/software/microsoft/windows/currentversion/run", "<value name=\"CyreZo\" type=\"string\">GUI.exe</value>");
            writeRegistryValues(app + ".registry", "LocalMachine/system/currentcontrolset/services/cyrezoservice", "<value name=\"Start\" type=\"int\">2</value>");
            // The shortcut name carries the GUIContext assembly version, so it matches whatever
            // version the build produces.
            string shortcut = Path.Combine(app + ".home", "Desktop/CyreZo ver " + typeof(GUIContext).Assembly.GetName().Version + ".lnk");
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            File.WriteAllText(shortcut, "CyreZo.exe");

            Assert.Equal(0, Host.Run(app, "CyreZo.exe", "/s /u", 60));

            Assert.Equal("uninstalled 6", File.ReadAllText(runs).Trim());
            Assert.False(Directory.Exists(app));
            Assert.False(File.Exists(shortcut));
            Assert.DoesNotContain("CyreZo", File.ReadAllText(app + ".registry/LocalMachine/software/microsoft/windows/currentversion/run/values.xml"));
            Assert.False(Directory.Exists(app + ".registry/LocalMachine/system/currentcontrolset/services/cyrezoservice"));
        }

        [Fact]
        public void UninstallOneDevice_RunsItsUninstaller_ClearsItsCommit_AndReportsProgress()
        {
            Directory.CreateDirectory(Path.Combine(Host.Bin, "Drivers/6"));
            File.WriteAllText(Path.Combine(Host.Bin, "Drivers/6/uninstall.sh"), "echo uninstalled 6 >> driver-runs.log\n");
            // Marks device 6 as committed before the dialog runs; afterwards Host.Committed must
            // read "0".
            Logger.Instance.Committed("6");

            // The one-argument constructor uninstalls; the install test below passes a second
            // argument.
            List<string> messages = runDrvProcess(new FrmDrvProcess("6"));

            Assert.Equal("uninstalled 6", File.ReadAllText(Path.Combine(Host.Bin, "driver-runs.log")).Trim());
            Assert.Equal("0", Host.Committed(Host.Bin, "6"));
            // Exactly two messages are expected, at 50 and then 100 percent, in that order.
            Assert.Equal(new[] { "50 Uninstalling drivers... Sony Ericsson WLAN PC Card", "100 Uninstallation completed successfully." }, messages);
        }

        [Fact]
        public void InstallOneDevice_ExtractsRunsAndCommits_AndReportsProgress()
        {
            // After installing, Drivers/8/uninstall.sh must exist, so the install is expected to
            // leave the device's uninstaller in place.
            Host.MakeDriverCab(Host.Bin, "8", Host.InstallingSetup("8"));

            List<string> messages = runDrvProcess(new FrmDrvProcess("8", 1));

            Assert.Equal("installed 8", File.ReadAllText(Path.Combine(Host.Bin, "driver-runs.log")).Trim());
            Assert.True(File.Exists(Path.Combine(Host.Bin, "Drivers/8/uninstall.sh")));
            Assert.Equal("1", Host.Committed(Host.Bin, "8"));
            Assert.Equal(new[] { "50 Installing driver for Vodafone WLAN PC Card...", "100 Installation completed successfully." }, messages);
        }

        [Fact]
        public void ADeviceWithoutAnEntry_RunsNothing_AndIsLogged()
        {
            List<string> messages = new List<string>();
            MessageDelegate record = (message, percent) => messages.Add(message);
            DriverHandler.Instance.MessageOccurred += record;
            try
            {
                // Device 99 has no entry, so both calls must raise no message, leave no
                // Drivers/Temp/99 folder and only write the log line.
                DriverHandler.Instance.InstallSingleDevice(Host.Bin, GUIContext.SupportDriver, "99");
                DriverHandler.Instance.UnInstallSingleDevice(Host.Bin, GUIContext.SupportDriver, "99");
            }
            finally
            {
                DriverHandler.Instance.MessageOccurred -= record;
            }

            Assert.Empty(messages);
            Assert.False(Directory.Exists(Path.Combine(Host.Bin, "Drivers/Temp/99")));
            Assert.Contains("Device 99 has no entry in the support-driver file.", Host.Log(Host.Bin));
        }

        [Fact]
        public void QuickInstall_StoresUserEmailAndKey_RunsTheStartUpWork_AndExits()
        {
            string app = Host.NewAppFolder();

            // The key comes first and the mail domain second; the email is built as the user name,
            // "@", then the domain.
            Assert.Equal(0, Host.Run(app, "CyreZo.exe", "/s /qi QK-777 example.com", 60));

            Assert.Equal(Environment.UserName, Host.Settings(app, "User", "Name"));
            Assert.Equal(Environment.UserName + "@example.com", Host.Settings(app, "User", "Email"));
            Assert.Equal("QK-777", Host.Settings(app, "User", "ProductKey"));
            // The absence of the Prerequisites element is taken as the sign that the start-up work
            // ran.
            Assert.DoesNotContain("<Prerequisites>", File.ReadAllText(Path.Combine(app, "ZMPrerequisites.xml")));
        }

        [Fact]
        public void SilentWithTooFewArguments_ShowsTheCodesErrorInsteadOfCrashing()
        {
            string app = Host.NewAppFolder();

            // A null result together with the logged "Argument 0=/s" line is what the test takes
            // as the error being shown instead of a crash.
            Assert.Null(Host.Run(app, "CyreZo.exe", "/s", 8));
            Assert.Contains("Argument 0=/s", Host.Log(app));
        }

        [Fact]
        public void LanguageArgument_PicksSpanishItalianOrEnglish()
        {
            string app = Host.NewAppFolder();
            string settings = Path.Combine(app, "ZMSettings.xml");

            // Each pair is a language argument and the expected Help/Language value; DEU is
            // expected to give English.
            foreach (string[] argument in new[] { new[] { "ESN", "es" }, new[] { "ITA", "it" }, new[] { "DEU", "en" } })
            {
                // Deleting the settings file first means the condition passed to Host.Run can only
                // be met by this run's own write.
                File.Delete(settings);
                Host.Run(app, "CyreZo.exe", argument[0], 30, () => File.Exists(settings) && File.ReadAllText(settings).Contains("Help"));
                Assert.Equal(argument[1], Host.Settings(app, "Help", "Language"));
            }
        }
    }
}
