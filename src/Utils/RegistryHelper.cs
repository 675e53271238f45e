using System.Diagnostics;
using Microsoft.Win32;

namespace TELVAREN.BravaFen.Runner.Utils
{
    /// <summary>
    /// The program's settings under HKEY_CURRENT_USER.
    /// </summary>
    public static class RegistryHelper
    {
        private const string ProgramKey = @"Software\TELVAREN\BravaFen";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunValueName = "BravaFen";
        private const string FirstRunValueName = "FirstRunDone";

        /// <summary>
        /// True on the first call ever, then remembered as done.
        /// </summary>
        public static bool IsFirstRun()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProgramKey))
            {
                if (key.GetValue(FirstRunValueName) != null)
                {
                    return false;
                }
                key.SetValue(FirstRunValueName, 1);
                return true;
            }
        }

        /// <summary>
        /// Whether the Run key starts this exe at logon.
        /// </summary>
        public static bool isAutoStartEnabled
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    return key != null && key.GetValue(RunValueName) != null;
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (value)
                    {
                        key.SetValue(RunValueName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
                    }
                    else
                    {
                        key.DeleteValue(RunValueName, false);
                    }
                }
            }
        }

        public static string DeviceName
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProgramKey))
                {
                    return key == null ? null : key.GetValue(DEVICE_KEY_TYPE.NAME.ToString()) as string;
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProgramKey))
                {
                    key.SetValue(DEVICE_KEY_TYPE.NAME.ToString(), value ?? string.Empty);
                }
            }
        }
    }
}
