// Stand-in for the Windows wireless (Zero Configuration) and 802.1X services behind
// ZMUtilities.ZeroConfigSettings: a card is present when the machine's network class folder
// ($CYREZO_MACHINE_ROOT/sys/class/net, default /sys/class/net) shows a hardware device of that
// kind; wireless devices have a "wireless" or "phy80211" entry.
using System;
using System.IO;

namespace ZMUtilities
{
    public class ZeroConfigSettings
    {
        /// <summary>
        /// True when a wireless card is present.
        /// </summary>
        public static bool setWLANSetting()
        {
            return countCards(true) > 0;
        }

        /// <summary>
        /// With no LAN card, returns false with result 1; otherwise true with result 2.
        /// </summary>
        public static bool enable802LANSetting(bool enable, ref int result)
        {
            result = countCards(false) > 0 ? 2 : 1;
            return result == 2;
        }

        private static int countCards(bool wireless)
        {
            string root = Environment.GetEnvironmentVariable("CYREZO_MACHINE_ROOT");
            string netClass = Path.Combine(String.IsNullOrEmpty(root) ? "/" : root, "sys/class/net");
            int count = 0;

            if (Directory.Exists(netClass))
                foreach (string device in Directory.GetDirectories(netClass))
                    if (Directory.Exists(Path.Combine(device, "device")) &&
                        (Directory.Exists(Path.Combine(device, "wireless")) || Directory.Exists(Path.Combine(device, "phy80211"))) == wireless)
                        count++;
            return count;
        }
    }
}
