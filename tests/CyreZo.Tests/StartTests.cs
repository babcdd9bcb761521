/*
 * Checks the program's start-up: loading the support-driver data, the welcome page, language
 * texts, the encryption of profiles and prerequisites by a real "CyreZo.exe" run, the WLAN
 * question, the mapping from profile folder to profile type, and the machine id. Most tests use
 * the in-process GUIContext after Host.Reset. Tests that need a fresh process or a missing file
 * use their own application folder, either through a child process or a separate AppDomain. The
 * tests that change CYREZO_MACHINE_ROOT or the executable path restore them in finally blocks,
 * because the other tests in the run depend on them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CommonInterfaces;
using ExtendedUtils;
using Xunit;
using ZMCfgLib;

namespace CyreZo.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Each test starts from freshly copied shipped data with English selected.
        /// </summary>
        public StartTests()
        {
            Host.Reset();
            LanguageHandler.LanguageHandler.Instance.SelectedCulture = new CultureInfo("en");
        }

        [Fact]
        public void Start_LoadsTheSupportDriverFileAndOpensTheWelcomePageInEnglish()
        {
            // The support-driver file was loaded by Host.Reset, so its entries can be looked up by
            // id.
            Assert.Equal("Mobile Phone", GUIContext.SupportDriver.GetElementById("7").GetAttribute("DispName"));

            GUIContext.ShowForm(GUIContext.STR_WELCOME_FORM);
            Form welcome = Ui.Page(GUIContext.STR_WELCOME_FORM);

            Assert.Equal("CyreZo Configuration Assistant", welcome.Text);
            Assert.Equal("Welcome to the CyreZo Configuration Assistant.", Ui.Field<Label>(welcome, "lblTopCaption").Text);
            Assert.StartsWith("This wizard helps you configure the devices supported by CyreZo.", Ui.Field<Label>(welcome, "lblTopCaption2").Text);
            Assert.Equal(1, Ui.Field<PictureBox>(welcome, "pctbxTop").Image.Width);
            Assert.Equal(1, welcome.Icon.Width);
            Assert.True(Ui.Field<Button>(welcome, "btnNext").Enabled);
            Assert.False(Ui.Field<Button>(welcome, "btnBack").Enabled);
            Assert.False(Ui.Field<Button>(welcome, "btnHelp").Enabled);

            welcome.Close();
            // Close does not hide the welcome page: it is still visible afterwards.
            Assert.True(welcome.Visible);
        }

        [Fact]
        public void MissingSupportDriverFile_MakesGUIContextUnusable()
        {
            string folder = Host.NewAppFolder();
            File.Delete(Path.Combine(folder, "SupportDriver.xml"));
            // The executable path must point into the new folder before the domain starts, because
            // the program takes its folders from it.
            Host.SetExecutable(Path.Combine(folder, "CyreZo.exe"));
            // A new AppDomain runs GUIContext's static constructor again, this time against the
            // folder that lacks SupportDriver.xml.
            AppDomain domain = AppDomain.CreateDomain("without-support-drivers", null, Host.Bin, null, false);
            try
            {
                Assert.Throws<TypeInitializationException>(() => domain.DoCallBack(touchGUIContext));
                // A failed type initializer is not retried, so every later touch of GUIContext
                // throws the same exception type again.
                Assert.Throws<TypeInitializationException>(() => domain.DoCallBack(touchGUIContext));
            }
            finally
            {
                AppDomain.Unload(domain);
                // Pointing argv[0] back at Host.Bin lets the remaining tests find their data.
                Host.SetExecutable(Path.Combine(Host.Bin, "CyreZo.exe"));
            }
            Assert.Contains("SupportDriver Not opened correctly.", Host.Log(folder));
        }

        private static void touchGUIContext()
        {
            GUIContext.UserConfig = true;
        }

        [Fact]
        public void LanguageHandler_GivesTheSelectedCulturesTextElseEnglish()
        {
            LanguageHandler.LanguageHandler language = LanguageHandler.LanguageHandler.Instance;

            Assert.Equal("Welcome", language.getString(CfgAstt.WelcomeScr));
            language.SelectedCulture = new CultureInfo("es");
            Assert.Equal("Bienvenido", language.getString(CfgAstt.WelcomeScr));
            // A text with no entry in the table comes back unchanged.
            Assert.Equal("A text without a translation", language.getString("A text without a translation"));
            language.SelectedCulture = new CultureInfo("it");
            Assert.Equal("Benvenuto", language.getString(CfgAstt.WelcomeScr));
        }

        [Fact]
        public void TextTables_TranslateEveryWizardText()
        {
            string[] texts = typeof(CfgAstt).GetFields().Concat(typeof(Common).GetFields()).Select(f => (string)f.GetValue(null)).ToArray();

            foreach (string language in new[] { "es", "it" })
            {
                // Each line of a translation table begins with the English text, followed by a
                // tab. Only that first column is compared.
                string[] translated = File.ReadAllLines(Path.Combine(Host.Bin, "Strings." + language + ".txt")).Select(l => l.Split('\t')[0]).ToArray();
                // Every text constant of CfgAstt and Common must have a line in both the Spanish
                // and Italian tables.
                Assert.Empty(texts.Except(translated));
            }
        }

        /// <summary>
        /// An installer left its keys in plain Collections.xml and one profile encrypted under the
        /// temporary key; the start-up work of "CyreZo.exe ENU" leaves every profile and the
        /// prerequisites encrypted under KeyForAppData, and a second start changes no profile.
        /// </summary>
        [Fact]
        public void Start_EncryptsProfilesAndPrerequisites_AndSetsUpShortcutServiceAndHelpLanguage()
        {
            string app = Host.NewAppFolder();
            KeysHandler keys = new KeysHandler(new byte[] { 1 });
            // Two separate 256-bit keys are made, one as the installer's temporary key and one as
            // the key the application data must end up under.
            string tempKey = keys.CreateSymmKey(KeyAlgorithms.kaDefault, SizeOfKey.skBits256);
            string appDataKey = keys.CreateSymmKey(KeyAlgorithms.kaDefault, SizeOfKey.skBits256);
            File.WriteAllText(Path.Combine(app, "Collections.xml"),
                "<Collections><Key Name=\"KeyForTempUse\">" + tempKey + "</Key><Key Name=\"KeyForAppData\">" + appDataKey + "</Key></Collections>");
            string installed = Path.Combine(app, "Profiles/Predefined/GPRS/Installed.xml");
            Gen25NetworkProfile profile = new Gen25NetworkProfile();
            profile.Name = "Installed";
            // The test profile starts out encrypted under the temporary key, so reading it later
            // with appDataKey proves that start-up re-encrypted it.
            keys.Serialize(tempKey, profile, installed);
            string shortcut = Path.Combine(app + ".home", "Desktop/CyreZo ver " + typeof(GUIContext).Assembly.GetName().Version + ".lnk");

            // The run ends as soon as the desktop shortcut exists, or after 60 seconds. Host.Run
            // then kills the process, so the checks below see what was written by then.
            Host.Run(app, "CyreZo.exe", "ENU", 60, () => File.Exists(shortcut));

            string[] profiles = Directory.GetFiles(Path.Combine(app, "Profiles"), "*.xml", SearchOption.AllDirectories);
            // Eight profile files in total, counting the added Installed.xml, must all deserialize
            // under appDataKey.
            Assert.Equal(8, profiles.Length);
            foreach (string file in profiles)
                Assert.IsAssignableFrom<Profile>(keys.Deserialize(appDataKey, file));
            Assert.Equal("Installed", ((Profile)keys.Deserialize(appDataKey, installed)).Name);
            string prerequisites = Path.Combine(app, "ZMPrerequisites.xml");
            // The prerequisites file holds base64 ciphertext. Decrypted with appDataKey, it must
            // be ASCII that parses as XML.
            new XmlDocument().LoadXml(Encoding.ASCII.GetString(keys.Decrypt(appDataKey, Convert.FromBase64String(File.ReadAllText(prerequisites)))));
            Assert.True(File.Exists(Path.Combine(app, KeysHandler.STR_ENCRYPTED_FILE)));
            Assert.Equal(app + "\\CyreZo.exe", File.ReadAllText(shortcut));
            // Host.Run sets MONO_REGISTRY_PATH to "<folder>.registry", so the service key written
            // by the program shows up as a file there.
            Assert.True(File.Exists(app + ".registry/LocalMachine/system/currentcontrolset/services/cyrezoservice/values.xml"));
            Assert.Equal("en", Host.Settings(app, "Help", "Language"));
            string log = Host.Log(app);
            Assert.Contains("Argument 0=ENU", log);
            Assert.DoesNotContain("Exception", log);

            byte[][] before = profiles.Select(File.ReadAllBytes).ToArray();
            string encryptedOnce = File.ReadAllText(prerequisites);
            // The second start, without arguments, runs until the prerequisites text changes or 60
            // seconds pass. Either way the profile bytes must stay identical.
            Host.Run(app, "CyreZo.exe", "", 60, () => File.ReadAllText(prerequisites) != encryptedOnce);
            Assert.Equal(before, profiles.Select(File.ReadAllBytes).ToArray());
        }

        /// <summary>
        /// No ends the set-up: the application's uninstaller starts and the process exits. While
        /// the welcome page is open, the start-up thread's question is shown on the page's thread.
        /// </summary>
        [Fact]
        public void WlanCheck_AsksWithoutACard_AndNoEndsTheSetup()
        {
            GUIContext context = (GUIContext)FormatterServices.GetUninitializedObject(typeof(GUIContext));
            // On Host.Machine, which has a wlan0 card with a wireless folder, no question is asked
            // and the result is false.
            Assert.False((bool)Ui.Call(context, "SetWLANSettings"));

            string withoutWlan = Host.Machine + "-lan";
            Host.MakeMachine(withoutWlan, false);
            Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", withoutWlan);
            try
            {
                bool exit = false;
                // Without a WLAN card, No makes the call return true. Yes, two lines down, makes
                // it return false.
                Assert.Equal(new[] { "WLAN card is not present. Are you sure youn want to continue" },
                    Ui.Answer(DialogResult.No, () => exit = (bool)Ui.Call(context, "SetWLANSettings")));
                Assert.True(exit);
                Ui.Answer(DialogResult.Yes, () => exit = (bool)Ui.Call(context, "SetWLANSettings"));
                Assert.False(exit);

                GUIContext.ShowForm(GUIContext.STR_WELCOME_FORM);
                System.Threading.Thread startUp = new System.Threading.Thread(() => exit = (bool)Ui.Call(context, "SetWLANSettings"));
                startUp.IsBackground = true;
                // Ui.Answer records a box's text only when the box needs no Invoke. Getting the
                // text back therefore shows that the background thread's question was created on
                // the test thread, where the welcome page lives.
                Assert.Equal(new[] { "WLAN card is not present. Are you sure youn want to continue" }, Ui.Answer(DialogResult.No, () =>
                {
                    startUp.Start();
                    // Events are pumped for at most 500 × 20 ms, that is 10 seconds, so that the
                    // marshalled question can appear and be answered.
                    for (int wait = 0; wait < 500 && startUp.IsAlive; wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                }));
                Assert.True(exit);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", Host.Machine);
            }

            string app = Host.NewAppFolder();
            string uninstaller = Path.Combine(app, "Uninstall.exe");
            // Uninstall.exe here is a shell script that writes "uninstalled" beside itself. Its
            // presence shows that the uninstaller was started.
            File.WriteAllText(uninstaller, "#!/bin/sh\necho ran > \"$(dirname \"$0\")/uninstalled\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + uninstaller).WaitForExit();
            // Program.Main returns 1 if PerformInitialTasks comes back, so exit code 0 shows that
            // the No answer exited the process.
            Assert.Equal(0, Host.Run(app, "CyreZo.Tests.exe", "wlan-no " + withoutWlan, 60));
            string uninstalled = Path.Combine(app, "uninstalled");
            // The uninstaller may finish after the child has exited, so the test polls for up to
            // 50 × 100 ms.
            for (int wait = 0; wait < 50 && !File.Exists(uninstalled); wait++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(uninstalled));
        }

        [Fact]
        public void ProfileType_MapsEachProfileFolderToItsType()
        {
            GUIContext context = (GUIContext)FormatterServices.GetUninitializedObject(typeof(GUIContext));
            Func<string, Type> type = folder => (Type)Ui.Call(context, "profileType", folder);

            // Only the last folder name counts, whether it is split by / or \. "wlan" in lower
            // case is not recognised and falls back to the base Profile type.
            Assert.Equal(typeof(DialupProfile), type("/app/Profiles/Predefined/DIALUP"));
            Assert.Equal(typeof(Gen25NetworkProfile), type("/app/Profiles/Predefined/EDGE"));
            Assert.Equal(typeof(Gen25NetworkProfile), type(@"C:\app\Profiles\Predefined\GPRS"));
            Assert.Equal(typeof(LANProfile), type("/app/Profiles/UserDefined/LAN"));
            Assert.Equal(typeof(DialupProfile), type("/app/Profiles/Predefined/PHS"));
            Assert.Equal(typeof(Gen3NetworkProfile), type("/app/Profiles/Predefined/UMTS"));
            Assert.Equal(typeof(WLANProfile), type("WLAN"));
            Assert.Equal(typeof(Profile), type("/app/Profiles/Predefined/wlan"));
        }

        [Fact]
        public void MachineId_IsTheProcessorThenTheMacOfTheFirstEthernetCard()
        {
            // cpu type 586, revision model 15 and stepping 2 (3842), level family 6
            Assert.Equal("58638426-0A:1B:2C:3D:4E:5F", ECDevicesUtil.GetMachineId());
            // The adapter buffer is freed after the walk: repeated calls keep no memory.
            long before = lowMemory();
            // A hundred further calls may add less than 50 × 4096 = 204800 bytes below 2 GiB.
            for (int i = 0; i < 100; i++)
                ECDevicesUtil.GetMachineId();
            Assert.True(lowMemory() - before < 50 * 4096);

            // Without the machine root the real processor and card are read, so only the shape of
            // the id is checked: 586, digits, a hyphen, then six upper-case hex pairs.
            Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", null);
            try
            {
                Assert.Matches("^586[0-9]+-([0-9A-F]{2}:){5}[0-9A-F]{2}$", ECDevicesUtil.GetMachineId());
            }
            finally
            {
                Environment.SetEnvironmentVariable("CYREZO_MACHINE_ROOT", Host.Machine);
            }
        }

        /// <summary>
        /// Bytes mapped below 2 GiB, where the Win32 stand-in's LocalAlloc takes its memory.
        /// </summary>
        private static long lowMemory()
        {
            // Each maps line begins "start-end" in hex. For example, 00400000-00452000 adds
            // 0x52000 bytes when its end is at or below 0x80000000.
            return File.ReadAllLines("/proc/self/maps").Select(line => line.Split(' ')[0].Split('-').Select(a => Convert.ToInt64(a, 16)).ToArray())
                .Where(range => range[1] <= 0x80000000L).Sum(range => range[1] - range[0]);
        }
    }
}
