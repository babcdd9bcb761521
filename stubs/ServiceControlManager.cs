// Stand-in for the Windows service control manager behind GUIFuncLib's ServiceHandler and
// UninstallationHandler: a service is its entry under HKLM\SYSTEM\CurrentControlSet\Services in
// Mono's registry, where the service manager keeps it on Windows.
using Microsoft.Win32;

namespace GUIFuncLib
{
    internal static class ServiceControlManager
    {
        private const string STR_SERVICES_KEY = @"SYSTEM\CurrentControlSet\Services";

        internal static void CreateService(string name, string imagePath)
        {
            using (RegistryKey service = Registry.LocalMachine.CreateSubKey(STR_SERVICES_KEY + @"\" + name))
            {
                service.SetValue("ImagePath", imagePath);
                service.SetValue("Start", 2);
            }
        }

        internal static void DeleteService(string name)
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(STR_SERVICES_KEY, true))
                if (services != null)
                    services.DeleteSubKeyTree(name, false);
        }
    }
}
