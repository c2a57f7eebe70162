// Stand-in for DebugLog of HP Support Framework (HP.SupportFramework.Common.dll), which no registry serves;
// written from ZalmeRa's calls. The session is logged to <name>.log in the temp folder when
// HKLM Software\Hewlett-Packard\HPSATest holds debug = true.
namespace HP.SupportFramework.Common.Utilities
{
    using Microsoft.Win32;
    using System;
    using System.IO;

    public static class DebugLog
    {
        private static string logPath = string.Empty;

        public static bool IsDebug { get; private set; }

        // The two flags are always false in ZalmeRa and have no behaviour here.
        public static void Init(string logName, bool flag1, bool flag2)
        {
            logPath = Path.Combine(Path.GetTempPath(), logName + ".log");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Hewlett-Packard\HPSATest"))
            {
                IsDebug = (key != null) && ((key.GetValue("debug") as string) == "true");
            }
        }

        public static void LogDebugMessage(string message)
        {
            File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
