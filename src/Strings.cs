/*
 * Holds the wizard's display texts as string constants, each being the English text that
 * LanguageHandler.getString uses both as lookup key and as fallback. CfgAstt has the single texts,
 * and DriverHandler passes some of them through getString as it reports progress. Common adds
 * shared button and caption texts and builds labels from CfgAstt, either by reusing a text as it
 * is or by joining texts into new ones. Because each joined constant is a separate key, a
 * translation table needs an entry for the joined text itself.
 */
namespace CyreZo
{
    /// <summary>
    /// Texts of the configuration wizard. Each value is the English text itself, which
    /// LanguageHandler looks up in the table of the selected culture. Texts that end in a space or
    /// start with one are completed by the company name where the code joins them.
    /// </summary>
    public class CfgAstt
    {
        public const string CfgAsttTitle = " Configuration Assistant";
        /// <summary>
        /// getString matches the key exactly, and SelectedCulture keeps everything before the first
        /// tab as the key, so a table line for this text must keep its trailing space.
        /// </summary>
        public const string CancelConfig = "Are you sure you want to cancel the configuration of ";

        public const string WelcomeScr = "Welcome";
        public const string WelcomeCap1 = "Start of the configuration";
        /// <summary>
        /// Label_WelcomeToZMConfigAssistant joins this text with
        /// FormTitle_CyreZoConfigurationAssistant and a full stop, so a table entry for this text
        /// alone does not translate that label.
        /// </summary>
        public const string WelcomeCap2 = "Welcome to the ";
        public const string WelcomeDet1 = "This wizard helps you configure the devices supported by ";
        public const string WelcomeDet2 = "It also helps you set up the connection profiles and the standard applications used by ";
        public const string WelcomeDet3 = "Please click Next to continue.";

        public const string UserDet1 = "Registration";
        public const string UserDet2 = "Enter your user details";
        public const string UserDet3 = "Please enter your name, your e-mail address and the product key of your copy.";
        public const string UserName = "User name:";
        public const string UserEmail = "E-mail:";
        public const string ProductKey = "Product key:";
        public const string PlzAllDetails = "Please fill in every field.";

        public const string SelDevCap1 = "Select Devices";
        public const string SelDevCap2 = "Devices found on this computer";
        public const string SelDevCap3 = "The assistant has found the following network adapters and modems on this computer.";
        /// <summary>
        /// Used with SelDevCap5_2 in Label_SelectNewDataCard, where MobilityClient is placed
        /// between them; SelDevCap5_2 begins with a comma because it directly follows that name.
        /// </summary>
        public const string SelDevCap5_1 = "If you have a new data card to use with ";
        public const string SelDevCap5_2 = ", select it in the list below.";
        public const string SelPCCard = "Select PC card";

        public const string InstDrv1 = "Install Drivers";
        public const string InstDrv2 = "Drivers of the selected devices";
        public const string InstDrv3 = "Updated drivers will be installed for the devices listed below. Click Install to start.";
        public const string InstDrv4 = "Selected devices:";
        public const string Progress = "Progress:";
        public const string ExtDrvCab = "Extracting Cab Files";
        public const string UninsPrvVersion = "Uninstalling previous versions...";
        /// <summary>
        /// UnInstallSingleDevice reports this at 100 percent only when the uninstaller exits with
        /// code 0.
        /// </summary>
        public const string UniCmpSuccess = "Uninstallation completed successfully.";
        /// <summary>
        /// InstallSingleDevice reports this at 100 percent only after the installer exits with code
        /// 0 and the device has been marked Committed.
        /// </summary>
        public const string InstCmpSuccess = "Installation completed successfully.";
        /// <summary>
        /// Has no trailing space because InstallSingleDevice adds a space, the device's DispName
        /// and "..." after the translated text. The message is reported at 50 percent.
        /// </summary>
        public const string InstDrvFor = "Installing driver for";
        public const string UnInstService = "Uninstalling services...";
        /// <summary>
        /// UnInstallSingleDevice adds a space and the DispName after this text, so the message
        /// reads as the ellipsis followed by the device name.
        /// </summary>
        public const string UnInstDrv = "Uninstalling drivers...";
        public const string DltTmpFiles = "Deleting temporary files...";

        public const string CfgProf1 = "Configure Profiles";
        public const string CfgProf2 = "Default connection profiles";
        public const string CfgProf3 = "Select the default profile of each network:";
        public const string CfgProf4 = "Wireless LAN (Wi-Fi):";
        public const string CfgManually = "Manually";

        public const string CfgApps1 = "Standard Applications";
        public const string CfgApps2 = "Programs for e-mail, messaging and the web";
        public const string UseDefEmail = "Use the default e-mail program";
        public const string UseOtherEmail = "Use another e-mail program";
        public const string BrowseEmail = "Choose the e-mail program";
        public const string WebEmail = "Use web mail";
        public const string EmailURL = "Web mail URL:";
        public const string UseDefMsg = "Use the default messaging program";
        public const string UseOtherMsg = "Use another messaging program";
        public const string BrowseMsg = "Choose the messaging program";
        public const string UseDefWeb = "Use the default web browser";
        public const string UseOtherWeb = "Use another web browser";
        public const string BrowseWeb = "Choose the web browser";
        public const string PlzURLWeb = "Please enter the web mail URL.";
        public const string PlzValidUrlWeb = "Please enter a valid web mail URL.";
        public const string PlzExtEmail = "Please choose the e-mail program.";
        public const string PlzExtMsg = "Please choose the messaging program.";
        public const string PlzExtWebClient = "Please choose the web browser.";

        public const string DialAcnt1 = "Dial-up Account";
        public const string DialAcnt2 = "Account of the dial-up connection";
        public const string DialAcnt3 = "Enter the details of your dial-up account.";
        public const string PhoneNumber = "Phone number:";
        public const string Password = "Password:";

        public const string Finish1 = "Finish";
        public const string Finish2 = "The configuration is complete";
        public const string Finish3 = "Click Finish to close the assistant.";
        public const string RestartNow = "Restart the computer now so that the new drivers take effect";
    }
}

namespace CommonInterfaces
{
    using CfgAstt = CyreZo.CfgAstt;

    /// <summary>
    /// Texts shared by the client's programs, in the same form as CfgAstt: each value is the
    /// English text. The Label_ texts are the first texts of the wizard's labels.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Is the name joined into FormTitle_CyreZoConfigurationAssistant,
        /// Label_WelcomeToZMConfigAssistant and Label_SelectNewDataCard, so changing it changes
        /// those three keys and every table entry for them must change as well.
        /// </summary>
        public const string MobilityClient = "CyreZo";
        /// <summary>
        /// Joining constants is evaluated at compile time and gives MobilityClient followed by "
        /// Configuration Assistant" as one key. That is why CfgAsttTitle starts with a space.
        /// </summary>
        public const string FormTitle_CyreZoConfigurationAssistant = MobilityClient + CfgAstt.CfgAsttTitle;

        /// <summary>
        /// The angle brackets are part of the key, so a table entry must contain them exactly as
        /// written.
        /// </summary>
        public const string Back = "< Back";
        public const string Next = "Next >";
        public const string Cancel = "Cancel";
        public const string Help = "Help";
        public const string Install = "Install";
        public const string Finish = "Finish";
        public const string Browse = "Browse";
        public const string Email = "E-mail";
        public const string Messaging = "Messaging";
        public const string Web = "Web";
        public const string GsmGprs = "GSM/GPRS:";
        public const string Edge = "EDGE:";
        public const string UMTS = "UMTS:";
        public const string NetworkAdapters = "Network Adapters";
        public const string Modems = "Modems";

        /// <summary>
        /// The Label_ constants that only reuse a CfgAstt value have the identical string, so one
        /// table entry translates both names.
        /// </summary>
        public const string Label_WelcomeScr = CfgAstt.WelcomeScr;
        public const string Label_WelcomeCap1 = CfgAstt.WelcomeCap1;
        public const string Label_WelcomeToZMConfigAssistant = CfgAstt.WelcomeCap2 + FormTitle_CyreZoConfigurationAssistant + ".";
        public const string Label_SelDevCap1 = CfgAstt.SelDevCap1;
        public const string Label_SelDevCap2 = CfgAstt.SelDevCap2;
        public const string Label_ConfigAssistantDetectDevices = CfgAstt.SelDevCap3;
        public const string Label_SelectNewDataCard = CfgAstt.SelDevCap5_1 + MobilityClient + CfgAstt.SelDevCap5_2;
        public const string Label_InstDrv1 = CfgAstt.InstDrv1;
        public const string Label_InstDrv2 = CfgAstt.InstDrv2;
        public const string Label_InstDrv4 = CfgAstt.InstDrv4;
        public const string Label_UpdatedDriversInstalled = CfgAstt.InstDrv3;
        public const string Label_Progress = CfgAstt.Progress;
        /// <summary>
        /// This label reuses the UnInstService text and has no start text of its own, so it shares
        /// that text's translation.
        /// </summary>
        public const string Label_UninstallationStart = CfgAstt.UnInstService;
        public const string Label_CfgProf1 = CfgAstt.CfgProf1;
        public const string Label_CfgProf2 = CfgAstt.CfgProf2;
        public const string Label_CfgProf3 = CfgAstt.CfgProf3;
        public const string Label_CfgProf4 = CfgAstt.CfgProf4;
        public const string Label_CfgApps1 = CfgAstt.CfgApps1;
        public const string Label_CfgApps2 = CfgAstt.CfgApps2;
        public const string Label_UseDefEmail = CfgAstt.UseDefEmail;
        public const string Label_UseOtherEmail = CfgAstt.UseOtherEmail;
        public const string Label_WebEmail = CfgAstt.WebEmail;
        public const string Label_EmailURL = CfgAstt.EmailURL;
        public const string Label_UseDefMsg = CfgAstt.UseDefMsg;
        public const string Label_UseOtherMsg = CfgAstt.UseOtherMsg;
        public const string Label_UseDefWeb = CfgAstt.UseDefWeb;
        public const string Label_UseOtherWeb = CfgAstt.UseOtherWeb;
        public const string Label_BrowseWeb = CfgAstt.BrowseWeb;
    }
}
