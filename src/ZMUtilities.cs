using System;
using GUIFuncLib;

namespace ZMUtilities
{
    public enum LogInfoLevel
    {
        VERBOSE
    }

    /// <summary>
    /// Writes trace lines and exceptions, with the namespace they come from, to the configuration
    /// log.
    /// </summary>
    public class BugsHandler
    {
        private static readonly BugsHandler instance = new BugsHandler();

        public static BugsHandler Instance
        {
            get { return instance; }
        }

        public void Log(LogInfoLevel level, string message, string source)
        {
            Logger.Instance.ConfigLogger.Log(level + " [" + source + "] " + message);
        }

        public void Log(Exception ex, string source)
        {
            Logger.Instance.ConfigLogger.Log("[" + source + "] " + ex);
        }
    }
}
