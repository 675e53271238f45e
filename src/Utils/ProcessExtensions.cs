using System.Diagnostics;
using System.IO;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Kills every process of that name, the extension left off.
        /// </summary>
        public static void KillApp(string exeName)
        {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
            {
                process.Kill();
            }
        }
    }
}
