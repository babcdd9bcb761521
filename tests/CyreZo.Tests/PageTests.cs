/*
 * Drives each wizard page through reflection, in the order a user meets them: welcome,
 * registration, devices, driver install, profiles, standard programs, dial-up account and finish,
 * then the Back and Cancel buttons. Every test starts from the shared state that Host.Reset lays
 * down, fetches a page through show, sets its controls with Ui.Field and presses its buttons with
 * Ui.Call. Results are read back from GUIContext's static fields and from the XML files the pages
 * write into Host.Bin. Tests whose path ends the process start CyreZo.Tests.exe as a child in a
 * folder of its own and check only its exit code and files.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using GUIFuncLib;
using Microsoft.Win32;
using Xunit;
using ZMCfgLib;

namespace CyreZo.Tests
{
    public class PageTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this resets the pages, choices and data
        /// files before each one. English is chosen so that the asserted texts match.
        /// </summary>
        public PageTests()
        {
            Host.Reset();
            LanguageHandler.LanguageHandler.Instance.SelectedCulture = new CultureInfo("en");
        }

        /// <summary>
        /// ShowForm creates or reuses the page in GUIContext's forms table, and Ui.Page reads it
        /// back from that table, so the test holds the very instance on screen.
        /// </summary>
        private static Form show(string page)
        {
            GUIContext.ShowForm(page);
            return Ui.Page(page);
        }

        [Fact]
        public void Welcome_Next_ShowsRegistrationUntilAProductKeyIsStored()
        {
            // No product key is stored yet, so Next leads to the registration page instead of the
            // devices page.
            Ui.Call(show(GUIContext.STR_WELCOME_FORM), "btnNext_Click");
            Assert.True(Ui.Shown(GUIContext.STR_USERDETAIL_FORM));
            Assert.False(Ui.Shown(GUIContext.STR_WELCOME_FORM));

            UserDetail detail = new UserDetail();
            detail.ProductKey = "KEY-1";
            // Storing a key through the configuration handler alone is enough to make Next skip
            // registration on the second pass.
            ZMCfgHandler.Instance.ConfigureInstallation(Host.Bin, detail);
            Ui.Call(show(GUIContext.STR_WELCOME_FORM), "btnNext_Click");
            Assert.True(Ui.Shown(GUIContext.STR_DEVICES_FORM));
        }

        [Fact]
        public void UserDetail_RefusesAnEmptyField_ThenStoresTheDetails()
        {
            Form page = show(GUIContext.STR_USERDETAIL_FORM);
            Ui.Field<TextBox>(page, "txtUserName").Text = "Ana";
            Ui.Field<TextBox>(page, "txtEmail").Text = "ana@example.org";

            // The product key box is still empty, so exactly one message box is shown, and neither
            // the UserConfig flag nor a key is stored.
            Assert.Equal(new[] { "Please fill in every field." }, Ui.Answer(DialogResult.OK, () => Ui.Call(page, "btnNext_Click")));
            Assert.False(GUIContext.UserConfig);
            Assert.False(ZMCfgHandler.Instance.CheckProductKeyExist());

            Ui.Field<TextBox>(page, "txtProductKey").Text = "KEY-1";
            Ui.Call(page, "btnNext_Click");
            Assert.True(GUIContext.UserConfig);
            Assert.Equal("ana@example.org", Host.Settings(Host.Bin, "User", "Email"));
            Assert.True(ZMCfgHandler.Instance.CheckProductKeyExist());
            Assert.True(Ui.Shown(GUIContext.STR_DEVICES_FORM));
        }

        [Fact]
        public void Devices_ListsAdaptersAndSupportedCards_AndNextGoesToTheDriverPage()
        {
            Form page = show(GUIContext.STR_DEVICES_FORM);
            // Loopback adapters are left out, and the rest are compared in the order and with the
            // descriptions the platform reports.
            string[] adapters = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(n => n.Description).ToArray();
            TreeView tree = Ui.Field<TreeView>(page, "tvInsDvs");
            Assert.Equal(adapters, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

            ComboBox cards = Ui.Field<ComboBox>(page, "cmbGPRSDevice");
            // Item 0 has an empty value and reads "Select PC card", so the card values 1 to 8 sit
            // at indices 1 to 8. SelectedIndex 6 therefore picks value "6".
            Assert.Equal(new[] { "", "1", "2", "3", "4", "5", "6", "7", "8" }, cards.Items.Cast<ListItem>().Select(i => i.m_strValue));
            Assert.Equal("Select PC card", cards.Items[0].ToString());
            cards.SelectedIndex = 6;
            Ui.Call(page, "btnNext_Click");

            Assert.Equal(new[] { "6" }, GUIContext.SelectedDevices.Cast<string>());
            Assert.True(Ui.Shown(GUIContext.STR_DRVINS_FORM));
            // The plug-in map is only written on demand, so it is saved here to check that every
            // listed adapter got a LAN entry.
            ZMCfgHandler.Instance.SavePlgMapEntry();
            string map = File.ReadAllText(Path.Combine(Host.Bin, ZMCfgHandler.STR_PLGMAP_FILE));
            Assert.All(adapters, adapter => Assert.Contains("Plugin=\"LAN\" Device=\"" + adapter + "\"", map));
        }

        [Fact]
        public void Devices_Next_LeavesOutPhoneAndWin95Drivers_AndWithNothingLeftGoesToProfiles()
        {
            FrmDevices page = (FrmDevices)show(GUIContext.STR_DEVICES_FORM);
            // Of the choices 7, 3 and 5, Next keeps only 5, and the driver page follows. When only
            // 7 and 3 are chosen, nothing is left and the driver page is skipped.
            page.objSelectDriver = new ArrayList { "7", "3", "5" };
            Ui.Call(page, "btnNext_Click");
            Assert.Equal(new[] { "5" }, GUIContext.SelectedDevices.Cast<string>());
            Assert.True(Ui.Shown(GUIContext.STR_DRVINS_FORM));

            page.objSelectDriver = new ArrayList { "7", "3" };
            Ui.Call(page, "btnNext_Click");
            Assert.Empty(GUIContext.SelectedDevices);
            Assert.True(Ui.Shown(GUIContext.STR_PROFILES_FORM));
        }

        [Fact]
        public void SupportedCards_ACardMatchingAnInstalledDeviceIsSelectedForUpdate()
        {
            ComboBox cards = new ComboBox();
            ArrayList selected = new ArrayList();
            // The installed-device list contains a name matching card 8, so 8 lands in the
            // selected list and is left out of the combo box, which keeps 1 to 7.
            DriverHandler.Instance.GetSupportedGPRSDevice(Host.Bin, cards, new ArrayList { "eth0", "Vodafone WLAN PC Card" }, GUIContext.SupportDriver, selected);

            Assert.Equal(new[] { "8" }, selected.Cast<string>());
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, cards.Items.Cast<ListItem>().Select(i => i.m_strValue));
        }

        [Fact]
        public void DriverInstall_RollsBackTheOldDriver_ExtractsTheCab_RunsTheInstaller_AndCommitsTheDevice()
        {
            // The installing setup script logs to ../../../driver-runs.log and copies its
            // uninstaller to ../../6. These paths resolve to Host.Bin and Drivers/6 only when the
            // script runs three folders below Host.Bin.
            Host.MakeDriverCab(Host.Bin, "6", Host.InstallingSetup("6"));
            Directory.CreateDirectory(Path.Combine(Host.Bin, "Drivers/6"));
            File.WriteAllText(Path.Combine(Host.Bin, "Drivers/6/uninstall.sh"), "echo uninstalled old 6 >> driver-runs.log\n");
            // Marking 6 as committed, together with the old Drivers/6/uninstall.sh, makes Finish
            // run that old uninstaller before installing. The log order asserted below proves it.
            Logger.Instance.Committed("6");
            GUIContext.SelectedDevices.Add("6");
            Form page = show(GUIContext.STR_DRVINS_FORM);
            Assert.Equal("Sony Ericsson WLAN PC Card", Ui.Field<TextBox>(page, "txtSelDevs").Text.Trim());

            Ui.Call(page, "btnFinish_Click");

            // Both scripts append to the same log, so the line order shows that the rollback ran
            // before the new installer.
            Assert.Equal(new[] { "uninstalled old 6", "installed 6" }, File.ReadAllLines(Path.Combine(Host.Bin, "driver-runs.log")));
            Assert.Equal("1", Host.Committed(Host.Bin, "6"));
            Assert.True(GUIContext.IsDriverInstall);
            Assert.True(Ui.Shown(GUIContext.STR_PROFILES_FORM));
            ZMCfgHandler.Instance.SavePlgMapEntry();
            // After a successful install, the saved map pairs the installed card with the WLAN
            // plug-in.
            Assert.Contains("Plugin=\"WLAN\" Device=\"Sony Ericsson\"", File.ReadAllText(Path.Combine(Host.Bin, ZMCfgHandler.STR_PLGMAP_FILE)));
        }

        [Fact]
        public void DriverInstall_AFailingInstallerCommitsNothing_PhoneAndWin95AreSkipped_TheBarFollowsTheList_AndAFailedInstallStaysOnThePage()
        {
            // The cab's setup script only exits with code 1, so the install fails after
            // extraction.
            Host.MakeDriverCab(Host.Bin, "6", "exit 1\n");
            GUIContext.SelectedDevices.AddRange(new[] { "1", "2", "4", "6" });
            Form page = show(GUIContext.STR_DRVINS_FORM);
            ProgressBar bar = Ui.Field<ProgressBar>(page, "DriverProgressBar");

            // installDriver is called directly, so it runs without Finish's page change. The
            // failed device stays committed as "0", and the exit code reaches the configuration
            // log.
            Ui.Call(page, "installDriver");
            Assert.Equal("0", Host.Committed(Host.Bin, "6"));
            // With ids 1, 2, 4 and 6 the bar ends at 98. With 7 and 3 below it ends at 10.
            Assert.Equal(98, bar.Value);
            Assert.Contains("setup.sh exited with code 1", Host.Log(Host.Bin));

            GUIContext.SelectedDevices.Clear();
            GUIContext.SelectedDevices.AddRange(new[] { "7", "3" });
            Ui.Call(page, "installDriver");
            // No Drivers/Temp folder is created for 7 or 3, which shows that those ids are skipped
            // before any extraction.
            Assert.False(Directory.Exists(Path.Combine(Host.Bin, "Drivers/Temp/7")));
            Assert.False(Directory.Exists(Path.Combine(Host.Bin, "Drivers/Temp/3")));
            Assert.Equal(10, bar.Value);

            // An installer that the cab does not hold cannot be started: the install fails.
            GUIContext.SupportDriver.GetElementById("6").SetAttribute("InstallString", "setup.exe");
            GUIContext.SelectedDevices.Clear();
            GUIContext.SelectedDevices.Add("6");
            // Finish with a failed install leaves IsDriverInstall false and keeps the driver page
            // open, so the profiles page never appears.
            Ui.Call(page, "btnFinish_Click");
            Assert.False(GUIContext.IsDriverInstall);
            Assert.True(page.Visible);
            Assert.False(Ui.Shown(GUIContext.STR_PROFILES_FORM));
        }

        [Fact]
        public void Profiles_ListManuallyThenTheProfiles_AndNextStoresTheDefaults()
        {
            Form page = show(GUIContext.STR_PROFILES_FORM);
            ComboBox gsm = Ui.Field<ComboBox>(page, "cmbGSM");
            // "Manually" always comes first, then the shipped GPRS profile, so index 1 selects
            // InternetGPRS.
            Assert.Equal(new[] { "Manually", "InternetGPRS" }, gsm.Items.Cast<object>().Select(i => i.ToString()));
            gsm.SelectedIndex = 1;

            Ui.Call(page, "btnNext_Click");

            // The GSM_GPRS default is stored as a full path under Host.Bin. WIFI stays empty
            // because no Wi-Fi profile was picked, and the LAN default ends in a
            // backslash-separated path.
            Assert.Equal(Path.Combine(Host.Bin, "Profiles/Predefined/GPRS/InternetGPRS.xml"), Host.Settings(Host.Bin, "DefaultProfiles", "GSM_GPRS"));
            Assert.Equal("", Host.Settings(Host.Bin, "DefaultProfiles", "WIFI"));
            Assert.EndsWith(@"Profiles\Predefined\LAN\AutoLAN.xml", Host.Settings(Host.Bin, "DefaultProfiles", "LAN"));
            Assert.True(Ui.Shown(GUIContext.STR_STDAPPS_FORM));
        }

        [Fact]
        public void GetProfiles_GivesTheShippedThenTheUsersProfilesOfEachType()
        {
            Directory.CreateDirectory(Path.Combine(Host.Bin, "Profiles/UserDefined/GPRS"));
            // An empty file under UserDefined is enough to be listed, and it follows the shipped
            // profile of its type.
            File.WriteAllText(Path.Combine(Host.Bin, "Profiles/UserDefined/GPRS/Mine.xml"), "");
            ProfileHandler profiles = ProfileHandler.Instance;

            Assert.Equal(new[] { "InternetGPRS", "Mine" }, profiles.GetProfiles(NetworkType.GSM_GPRS).Select(p => p.Name));
            Assert.Equal(new[] { "InternetEDGE" }, profiles.GetProfiles(NetworkType.EDGE).Select(p => p.Name));
            Assert.Equal(new[] { "InternetUMTS" }, profiles.GetProfiles(NetworkType.UMTS).Select(p => p.Name));
            Assert.Equal(new[] { "Hotspot" }, profiles.GetProfiles(NetworkType.WIFI).Select(p => p.Name));
            Assert.Equal(new[] { "AutoLAN" }, profiles.GetProfiles(NetworkType.LAN).Select(p => p.Name));
        }

        [Fact]
        public void StdApps_Next_StoresTheChoices_AndShowsTheDialUpPage()
        {
            Form page = show(GUIContext.STR_STDAPPS_FORM);
            Ui.Field<RadioButton>(page, "radbtnEmailWeb").Checked = true;
            Ui.Field<TextBox>(page, "txtEmailURL").Text = "https://mail.example.org";
            Ui.Field<RadioButton>(page, "radbtnWebExt").Checked = true;
            // The external-program choice is read from the label's Tag, not from its text, so the
            // path is placed there.
            Ui.Field<Label>(page, "lblWebExt").Tag = "/usr/bin/browser";

            Ui.Call(page, "btnFinish_Click");

            Assert.Equal("https://mail.example.org", Host.Settings(Host.Bin, "Applications", "MailClient"));
            Assert.Equal("/usr/bin/browser", Host.Settings(Host.Bin, "Applications", "WebClient"));
            Assert.Equal("", Host.Settings(Host.Bin, "Applications", "MessagingClient"));
            Assert.True(Ui.Shown(GUIContext.STR_DIALAC_FORM));
            // Finish must not move the page's controls elsewhere: the caption label still belongs
            // to this page.
            Assert.Same(page, Ui.Field<Label>(page, "lblCaption1").FindForm());

            // The default programs are the quoted paths of their registered commands.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Clients\Mail").SetValue("", "Mailer");
            // Only the text between the first pair of quotes is stored. Later arguments such as
            // "%1" or -nohome are dropped.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Clients\Mail\Mailer\shell\open\command").SetValue("", "\"/usr/bin/mailer\" \"%1\"");
            Registry.ClassesRoot.CreateSubKey(@"htmlfile\shell\open\command").SetValue("", "\"/usr/bin/browser\" -nohome \"%1\"");
            Ui.Field<RadioButton>(page, "radbtnEmailDefault").Checked = true;
            Ui.Field<RadioButton>(page, "radbtnWebDefault").Checked = true;
            Ui.Call(page, "btnFinish_Click");
            Assert.Equal("/usr/bin/mailer", Host.Settings(Host.Bin, "Applications", "MailClient"));
            Assert.Equal("/usr/bin/browser", Host.Settings(Host.Bin, "Applications", "WebClient"));
        }

        [Fact]
        public void StdApps_SaveData_RefusesEachMissingChoiceInTurn()
        {
            Form page = show(GUIContext.STR_STDAPPS_FORM);
            Ui.Field<RadioButton>(page, "radbtnEmailWeb").Checked = true;
            // A URL that is only a space counts as missing, which gives the "enter the web mail
            // URL" message rather than "invalid URL".
            Ui.Field<TextBox>(page, "txtEmailURL").Text = " ";
            Ui.Field<RadioButton>(page, "radbtnMsgExt").Checked = true;
            Ui.Field<RadioButton>(page, "radbtnWebExt").Checked = true;
            bool saved = true;
            // saveData is invoked directly. Its bool return tells whether anything was stored, and
            // each check stops at the first missing choice.
            System.Action save = () => saved = (bool)Ui.Call(page, "saveData");

            Assert.Equal(new[] { "Please enter the web mail URL." }, Ui.Answer(DialogResult.OK, save));
            Ui.Field<TextBox>(page, "txtEmailURL").Text = "mail.example.org";
            // A URL without a protocol is present but invalid, so the refusal changes to the
            // "valid URL" message.
            Assert.Equal(new[] { "Please enter a valid web mail URL." }, Ui.Answer(DialogResult.OK, save));
            Ui.Field<RadioButton>(page, "radbtnEmailExt").Checked = true;
            Assert.Equal(new[] { "Please choose the e-mail program." }, Ui.Answer(DialogResult.OK, save));
            Ui.Field<Label>(page, "lblEmailExt").Tag = "/usr/bin/mail";
            Assert.Equal(new[] { "Please choose the messaging program." }, Ui.Answer(DialogResult.OK, save));
            Ui.Field<Label>(page, "lblMsgExt").Tag = "/usr/bin/chat";
            Assert.Equal(new[] { "Please choose the web browser." }, Ui.Answer(DialogResult.OK, save));
            // Every refused call returns false. Only after the browser path is filled does
            // saveData succeed without a message box.
            Assert.False(saved);
            Ui.Field<Label>(page, "lblWebExt").Tag = "/usr/bin/browser";
            Assert.Empty(Ui.Answer(DialogResult.OK, save));
            Assert.True(saved);
            // Once saving succeeds, the web tab is left selected.
            Assert.Same(Ui.Field<TabPage>(page, "tabpgWeb"), Ui.Field<TabControl>(page, "tabctrlApps").SelectedTab);
        }

        [Fact]
        public void StdApps_IsValidURL_WantsAProtocolAndAHost()
        {
            Form page = show(GUIContext.STR_STDAPPS_FORM);

            // A port and a path are accepted. A bare host, or a protocol with no host, is
            // rejected.
            Assert.True((bool)Ui.Call(page, "isValidURL", "http://mail.example.org"));
            Assert.True((bool)Ui.Call(page, "isValidURL", "https://mail.example.org:8443/inbox"));
            Assert.False((bool)Ui.Call(page, "isValidURL", "mail.example.org"));
            Assert.False((bool)Ui.Call(page, "isValidURL", "http://"));
        }

        [Fact]
        public void DialAcnt_Next_StoresTheAccount_AndShowsTheFinishPage()
        {
            Form page = show(GUIContext.STR_DIALAC_FORM);
            Ui.Field<TextBox>(page, "txtPhoneNumber").Text = "*99#";
            Ui.Field<TextBox>(page, "txtDialUser").Text = "web";
            Ui.Field<TextBox>(page, "txtPassword").Text = "secret";

            Ui.Call(page, "btnNext_Click");

            // The phone number is kept in GUIContext's dial-up structure. User name and password
            // are written to the DialUp section of ZMSettings.xml.
            Assert.Equal("*99#", GUIContext.srctDialUp.PhoneNumber);
            Assert.Equal("web", Host.Settings(Host.Bin, "DialUp", "UserName"));
            Assert.Equal("secret", Host.Settings(Host.Bin, "DialUp", "Password"));
            Assert.True(Ui.Shown(GUIContext.STR_FINISH_FORM));
        }

        [Fact]
        public void Finish_OffersTheRestartOnlyWhenDevicesWereSelected()
        {
            Form page = show(GUIContext.STR_FINISH_FORM);
            CheckBox restart = Ui.Field<CheckBox>(page, "chkRestart");
            // With no devices selected the restart box stays hidden. It appears only when the page
            // is shown again after a device has been added.
            Assert.False(restart.Visible);

            page.Hide();
            GUIContext.SelectedDevices.Add("6");
            show(GUIContext.STR_FINISH_FORM);
            Assert.True(restart.Visible);
            restart.Checked = true;
            // Ticking the box sets the static AllowReboot flag at once, without leaving the page.
            Assert.True(GUIContext.AllowReboot);
        }

        /// <summary>
        /// Finish saves the plug-in map, removes Drivers\Temp and asks for the restart only when
        /// it was chosen; the wizard's end exits the process, so a child runs it.
        /// </summary>
        [Fact]
        public void Finish_EndsTheWizard_AndRestartsOnlyWhenChosen()
        {
            // Each choice gets a fresh application folder, because the child process changes the
            // folder's files.
            foreach (bool restart in new[] { true, false })
            {
                string app = Host.NewAppFolder();
                // A leftover Drivers/Temp/6 lets the test see that finishing removes the whole
                // Drivers/Temp folder.
                Directory.CreateDirectory(Path.Combine(app, "Drivers/Temp/6"));

                // Program.Main returns 1 when Next returns normally, so exit code 0 shows that
                // ending the wizard exited the process itself.
                Assert.Equal(0, Host.Run(app, "CyreZo.Tests.exe", restart ? "finish restart" : "finish", 60));

                Assert.True(File.Exists(Path.Combine(app, ZMCfgHandler.STR_PLGMAP_FILE)));
                Assert.False(Directory.Exists(Path.Combine(app, "Drivers/Temp")));
                // The reboot request reaches the child's log exactly when the restart argument is
                // passed.
                Assert.Equal(restart, Host.Log(app).Contains("ExitWindows requested: Reboot"));
            }
        }

        [Fact]
        public void Back_ShowsThePageBeforeEachPage()
        {
            string[] order = { GUIContext.STR_WELCOME_FORM, GUIContext.STR_USERDETAIL_FORM, GUIContext.STR_DEVICES_FORM, GUIContext.STR_DRVINS_FORM,
                GUIContext.STR_PROFILES_FORM, GUIContext.STR_STDAPPS_FORM, GUIContext.STR_DIALAC_FORM, GUIContext.STR_FINISH_FORM };
            // Each entry is the page that Back on order[i] must show. Devices goes back to
            // Welcome, past registration, and Profiles goes back to Devices, past the driver page.
            string[] before = { null, GUIContext.STR_WELCOME_FORM, GUIContext.STR_WELCOME_FORM, GUIContext.STR_DEVICES_FORM,
                GUIContext.STR_DEVICES_FORM, GUIContext.STR_PROFILES_FORM, GUIContext.STR_STDAPPS_FORM, GUIContext.STR_DIALAC_FORM };

            // The loop starts at 1 because the welcome page has no page before it.
            for (int i = 1; i < order.Length; i++)
            {
                Ui.Call(show(order[i]), "btnBack_Click");
                Assert.True(Ui.Shown(before[i]), order[i]);
                Assert.False(Ui.Shown(order[i]), order[i]);
            }
        }

        [Fact]
        public void Cancel_AsksFirst_NoStays_YesEndsWithoutARestart()
        {
            show(GUIContext.STR_WELCOME_FORM);
            Form page = show(GUIContext.STR_DEVICES_FORM);
            // Answering No to the single confirmation box leaves the devices page open.
            Assert.Equal(new[] { "Are you sure you want to cancel the configuration of CyreZo?" },
                Ui.Answer(DialogResult.No, () => Ui.Call(page, "btnCancel_Click")));
            Assert.True(page.Visible);

            string app = Host.NewAppFolder();
            // The cancel child sets AllowReboot and answers Yes, yet its log must hold no
            // ExitWindows request. The plug-in map is still saved.
            Assert.Equal(0, Host.Run(app, "CyreZo.Tests.exe", "cancel", 60));
            Assert.True(File.Exists(Path.Combine(app, ZMCfgHandler.STR_PLGMAP_FILE)));
            Assert.DoesNotContain("ExitWindows", Host.Log(app));
        }
    }
}
