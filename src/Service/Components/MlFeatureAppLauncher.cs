using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service.Components
{
    /// <summary>
    /// Starts one ML feature program, which must stand beside this exe, in the background and
    /// raises ProcStarted once it runs.
    /// </summary>
    public class MlFeatureAppLauncher
    {
        private Process _process;

        public MLFEAT_TYPE TYPE { get; private set; }

        public event EventHandler ProcStarted;

        public bool IsRunning
        {
            get { return _process != null && !_process.HasExited; }
        }

        public MlFeatureAppLauncher(MLFEAT_TYPE type, string exeName, string args)
        {
            TYPE = type;
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName);
            if (!File.Exists(exePath))
            {
                throw new RecordException(ERROR_CODE.EXECUTABLE_MISSING, "ML feature program missing: " + exePath);
            }

            Task.Run(() =>
            {
                _process = Process.Start(new ProcessStartInfo(exePath, args) { UseShellExecute = false, CreateNoWindow = true });
                ProcStarted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Stop()
        {
            if (IsRunning)
            {
                _process.Kill();
            }
        }
    }
}
