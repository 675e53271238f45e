using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Opens the page in Chrome when asked and Chrome is there, else in the default browser.
        /// </summary>
        public static void OpenExternalBrowser(string url, bool usingChrome)
        {
            if (usingChrome)
            {
                try
                {
                    Process.Start(new ProcessStartInfo("chrome", url) { UseShellExecute = true });
                    return;
                }
                catch (Win32Exception ex)
                {
                    Console.WriteLine("Chrome not found: " + ex.Message);
                }
            }
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public static bool GetIsInternetAccessAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
