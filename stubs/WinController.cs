// Stand-in for the Windows shutdown call (ExitWindowsEx) behind ZMUtilities.WinController: this
// host is not restarted; the request is written to the configuration log.
namespace ZMUtilities
{
    public enum RestartOptions
    {
        Reboot
    }

    public class WinController
    {
        public static void ExitWindows(RestartOptions how, bool force)
        {
            GUIFuncLib.Logger.Instance.ConfigLogger.Log("ExitWindows requested: " + how + (force ? ", forced" : ""));
        }
    }
}
