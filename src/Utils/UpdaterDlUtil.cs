using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace TELVAREN.BravaFen.Runner.Utils
{
    /// <summary>
    /// Starts the update downloader from the working folder; ProcStarted says true when it starts
    /// and false when it ends. Throws when the downloader is not there.
    /// </summary>
    public class UpdaterDlUtil
    {
        private const string DownloaderExe = "BravaFenDownloader.exe";

        public event EventHandler<bool> ProcStarted;

        public UpdaterDlUtil()
        {
            string downloaderPath = Path.GetFullPath(DownloaderExe);
            if (!File.Exists(downloaderPath))
            {
                throw new FileNotFoundException("Update downloader not found", downloaderPath);
            }

            Task.Run(() =>
            {
                Process downloader = new Process() { StartInfo = new ProcessStartInfo(downloaderPath) { UseShellExecute = false }, EnableRaisingEvents = true };
                downloader.Exited += (s, e) => ProcStarted?.Invoke(this, false);
                downloader.Start();
                ProcStarted?.Invoke(this, true);
            });
        }
    }
}
