using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GUIFuncLib;

namespace ZMCfgLib
{
    /// <summary>
    /// The settings file ZMSettings.xml in the application folder, shared by the handlers below:
    /// one element per section, one attribute per value.
    /// </summary>
    internal class Settings
    {
        internal const string STR_SETTINGS_FILE = "ZMSettings.xml";
        private static readonly object sync = new object();

        internal static string ApplicationFolder
        {
            get { return Path.GetDirectoryName(Application.ExecutablePath); }
        }

        internal static string Get(string folder, string section, string name)
        {
            XmlElement element = Load(Path.Combine(folder, STR_SETTINGS_FILE), "Settings").DocumentElement[section];
            return (element == null || !element.HasAttribute(name)) ? null : element.GetAttribute(name);
        }

        /// <summary>
        /// Writes the names and values given in pairs into the section and saves the file.
        /// </summary>
        internal static void Set(string folder, string section, params string[] namesAndValues)
        {
            lock (sync)
            {
                XmlDocument doc = Load(Path.Combine(folder, STR_SETTINGS_FILE), "Settings");
                XmlElement element = doc.DocumentElement[section];
                if (element == null)
                    element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(section));

                for (int i = 0; i < namesAndValues.Length; i += 2)
                    element.SetAttribute(namesAndValues[i], namesAndValues[i + 1]);
                doc.Save(Path.Combine(folder, STR_SETTINGS_FILE));
            }
        }

        /// <summary>
        /// The file's document, or a new one holding only the root element when there is no file.
        /// </summary>
        internal static XmlDocument Load(string path, string root)
        {
            XmlDocument doc = new XmlDocument();

            if (File.Exists(path))
                doc.Load(path);
            else
                doc.AppendChild(doc.CreateElement(root));
            return doc;
        }
    }

    public class UserDetail
    {
        public string Username;
        public string Email;
        public string ProductKey;
    }

    public struct DialUpDetail
    {
        public string PhoneNumber;
        public string UserName;
        public string Password;
    }

    /// <summary>
    /// The user's registration, the dial-up account and the plug-in map: which plug-in of the
    /// client serves which device. Map entries are gathered while the wizard runs and written to
    /// PlgMap.xml by SavePlgMapEntry.
    /// </summary>
    public class ZMCfgHandler
    {
        public const string STR_PLGMAP_FILE = "PlgMap.xml";
        private static readonly ZMCfgHandler instance = new ZMCfgHandler();
        private ArrayList plgMapEntries = new ArrayList();

        public static ZMCfgHandler Instance
        {
            get { return instance; }
        }

        public void ConfigureInstallation(string appPath, UserDetail objDetail)
        {
            Settings.Set(appPath, "User", "Name", objDetail.Username, "Email", objDetail.Email, "ProductKey", objDetail.ProductKey);
        }

        public bool CheckProductKeyExist()
        {
            return !String.IsNullOrEmpty(Settings.Get(Settings.ApplicationFolder, "User", "ProductKey"));
        }

        public void SetDialUpDetail(DialUpDetail detail)
        {
            Settings.Set(Settings.ApplicationFolder, "DialUp", "PhoneNumber", detail.PhoneNumber, "UserName", detail.UserName, "Password", detail.Password);
        }

        public void AddLANEntry(ArrayList adapters)
        {
            foreach (NetworkAdapter adapter in adapters)
                addPlgMapEntry("LAN", adapter.Name);
        }

        public void AddWLANSonyEricEntry()
        {
            addPlgMapEntry("WLAN", "Sony Ericsson");
        }

        public void AddWLANVodafoneEntry()
        {
            addPlgMapEntry("WLAN", "Vodafone");
        }

        /// <summary>
        /// Adds the gathered entries that the map file does not hold yet, and saves it.
        /// </summary>
        public void SavePlgMapEntry()
        {
            string path = Path.Combine(Settings.ApplicationFolder, STR_PLGMAP_FILE);
            XmlDocument doc = Settings.Load(path, "PlgMap");

            foreach (string[] entry in plgMapEntries)
            {
                bool found = false;
                foreach (XmlElement element in doc.DocumentElement.ChildNodes)
                    found |= element.GetAttribute("Plugin") == entry[0] && element.GetAttribute("Device") == entry[1];

                if (!found)
                {
                    XmlElement element = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("Entry"));
                    element.SetAttribute("Plugin", entry[0]);
                    element.SetAttribute("Device", entry[1]);
                }
            }
            doc.Save(path);
        }

        private void addPlgMapEntry(string plugin, string device)
        {
            plgMapEntries.Add(new string[] { plugin, device });
        }
    }

    [Serializable]
    public class Profile
    {
        public string Name;
    }

    [Serializable]
    public class DialupProfile : Profile { }

    [Serializable]
    public class Gen25NetworkProfile : Profile { }

    [Serializable]
    public class Gen3NetworkProfile : Profile { }

    [Serializable]
    public class LANProfile : Profile { }

    [Serializable]
    public class WLANProfile : Profile { }

    /// <summary>
    /// The order matches the profile folders in ProfileHandler.
    /// </summary>
    public enum NetworkType
    {
        GSM_GPRS,
        EDGE,
        UMTS,
        WIFI,
        LAN
    }

    public class ProfileInfo
    {
        public string Name;
        public string Path;

        public ProfileInfo(string name, string path)
        {
            Name = name;
            Path = path;
        }
    }

    /// <summary>
    /// Profiles live in Profiles\Predefined\&lt;type&gt; (shipped) and Profiles\UserDefined\&lt;type&gt;
    /// (the user's) in the application folder.
    /// </summary>
    public class ProfileHandler
    {
        private static readonly string[] typeFolders = { "GPRS", "EDGE", "UMTS", "WLAN", "LAN" };
        private static readonly ProfileHandler instance = new ProfileHandler();

        public static ProfileHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The shipped profiles of the type, then the user's, each in file name order. A profile is
        /// named after its file, since the files are encrypted once the wizard has started.
        /// </summary>
        public ProfileInfo[] GetProfiles(NetworkType type)
        {
            ArrayList profiles = new ArrayList();

            foreach (string baseFolder in new string[] { "Predefined", "UserDefined" })
            {
                string folder = Path.Combine(Path.Combine(Path.Combine(Settings.ApplicationFolder, "Profiles"), baseFolder), typeFolders[(int)type]);
                if (!Directory.Exists(folder))
                    continue;

                string[] files = Directory.GetFiles(folder, "*.xml");
                Array.Sort(files);
                foreach (string file in files)
                    profiles.Add(new ProfileInfo(Path.GetFileNameWithoutExtension(file), file));
            }
            return (ProfileInfo[])profiles.ToArray(typeof(ProfileInfo));
        }

        public void SetDefaultProfile(NetworkType type, string path)
        {
            Settings.Set(Settings.ApplicationFolder, "DefaultProfiles", type.ToString(), path);
        }
    }

    public enum ExternalApplications
    {
        MailClient,
        MessagingClient,
        WebClient
    }

    public class StdAppsHandler
    {
        private static readonly StdAppsHandler instance = new StdAppsHandler();

        public static StdAppsHandler Instance
        {
            get { return instance; }
        }

        public void SetApplication(ExternalApplications application, string path)
        {
            Settings.Set(Settings.ApplicationFolder, "Applications", application.ToString(), path);
        }
    }

    /// <summary>
    /// An entry of a combo box: shows its text and carries a value.
    /// </summary>
    public class ListItem
    {
        public string m_strText;
        public string m_strValue;
        public int m_iIndex;

        public ListItem(string text, string value, int index)
        {
            m_strText = text;
            m_strValue = value;
            m_iIndex = index;
        }

        public override string ToString()
        {
            return m_strText;
        }
    }
}
