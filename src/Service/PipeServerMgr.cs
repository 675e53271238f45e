using TELVAREN.BravaFen.Runner.Service.Components;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Manages multiple IPC pipe servers
    /// </summary>
    public class PipeServerMgr : IDisposable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PipeServerMgr));

        public event EventHandler<MLFEAT_TYPE> ClientConnected;
        public event EventHandler<MLFEAT_TYPE> ClientDisconnected;
        public event EventHandler<string> MessageReceived;

        /// <summary>
        /// Keyed by launcher so a feature's pipe server is dropped together with its process; at
        /// most one entry per feature is expected, since lookups take the first match.
        /// </summary>
        private Dictionary<MlFeatureAppLauncher, IpcPipeServer> IpcNamedPipeServers;

        /// <summary>
        /// Pipe names by feature; Add throws on a second entry for the same feature until StopApp
        /// removes the first.
        /// </summary>
        private Dictionary<MLFEAT_TYPE, string> PipeIdFeatureDict;

        /// <summary>
        /// Creates an instance of PipeServerMgr
        /// </summary>
        public PipeServerMgr()
        {
            PipeIdFeatureDict = new Dictionary<MLFEAT_TYPE, string>();
            IpcNamedPipeServers = new Dictionary<MlFeatureAppLauncher, IpcPipeServer>();
        }

        /// <summary>
        /// Function to check if a feature is connected
        /// </summary>
        /// <param name="_featType">Feature to check</param>
        public bool? IsConnected(MLFEAT_TYPE _featType)
        {
            // FirstOrDefault on a dictionary yields a default pair whose Value is null, so an
            // unknown feature returns null rather than false.
            var pipeSvr = IpcNamedPipeServers.Where(x => x.Value.Type.Equals(_featType)).FirstOrDefault();
            return pipeSvr.Value?.IsConnected;
        }

        public void Start()
        {

        }

        public void Stop()
        {

        }

        /// <summary>
        /// Function to check if a feature app is already launched and running
        /// </summary>
        /// <param name="_featType">Feature type</param>
        public bool IsMlFeatureAppExistsOrRunning(MLFEAT_TYPE _featType)
        {
            if (IpcNamedPipeServers == null) return false;
            if (IpcNamedPipeServers.Count <= 0) return false;

            // When no launcher matches, the default pair has a null Key and the result is false.
            var pipeSvr = IpcNamedPipeServers.Where(x => x.Key != null && x.Key.TYPE.Equals(_featType)).FirstOrDefault();
            // True only for a registered launcher that is running.
            var featureRunning = pipeSvr.Key != null && pipeSvr.Key.IsRunning;
            return featureRunning;
        }

        /// <summary>
        /// Starts a new instance of a feature App and Ipc named pipe instance for the same
        /// </summary>
        /// <param name="_featType">Type of ML feature</param>
        public void StartApp(MLFEAT_TYPE _featType)
        {
            Console.WriteLine("StartApp app:" + _featType.ToString());

            try
            {
                //Start app only if not exisit or running
                if (!IsMlFeatureAppExistsOrRunning(_featType))
                {
                    // Generate a unique pipename
                    string pipeid = Guid.NewGuid().ToString();
                    // Indexing both dictionaries throws KeyNotFoundException for a feature without
                    // an entry; that is caught by the general handler below.
                    string exeName = AppConstants.APP_FEATURE_EXE_DICT[_featType];
                    string args = AppConstants.MLFEATURE_DB_INPUT_ARGS + AppConstants.APP_FEATURE_DBPATH_DICT[_featType] + " " +
                                    AppConstants.MLFEATURE_PIPENAME_INPUT_ARGS + pipeid;

                    Console.WriteLine($"StartApp app launching:{_featType} pipeid:{pipeid} " +
                    $"exeName:{exeName} appArgs:{args}");

                    // Kill feature app instances if any
                    KillApp(exeName);

                    // Create an instance of Ml feature app launcher
                    // and pass command line args to it before launching
                    var appLauncher = new MlFeatureAppLauncher(_featType, exeName, args);
                    // The pipe server is created and registered only once the process reports it
                    // has started, so nothing is recorded for a launch that never starts.
                    appLauncher.ProcStarted += (s, e) =>
                    {
                        // Create a new ipc named pipe server for this app feature
                        IpcPipeServer ipcServer = new IpcPipeServer(_featType, pipeid);

                        // Subscribe to pipe server events
                        ipcServer.Started += IpcServer_Started;
                        ipcServer.MessageReceived += IpcServer_MessageReceived;

                        Console.WriteLine("StartApp pipeid:" + pipeid);
                        // Runs on whatever thread raises ProcStarted; these dictionaries have no
                        // locking.
                        IpcNamedPipeServers.Add(s as MlFeatureAppLauncher, ipcServer);
                        PipeIdFeatureDict.Add(_featType, pipeid);
                    };
                }
            }
            catch (RecordException rex)
            {
                // RecordException shows a dialog; every other failure is only written to the
                // console.
                MessageBox.Show(rex.Description, "Error", MessageBoxButton.OK);
                Console.WriteLine(rex.Description);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Receive string message from feature ipc client
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="msg">Message</param>
        private void IpcServer_MessageReceived(object sender, string msg)
        {
            MessageReceived?.Invoke(this, msg);
        }

        /// <summary>
        /// Notify when feature ipc client is connected
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">empty argument</param>
        private void IpcServer_Started(object sender, EventArgs e)
        {
            Console.WriteLine("IpcServer_Started");
            // Subscribers are told of the connection before the reader loop starts, so a message
            // sent by the client straight away is read only after this handler returns.
            ClientConnected?.Invoke(this, (sender as IpcPipeServer).Type);

            (sender as IpcPipeServer).Start();
        }

        /// <summary>
        /// Stops a ml feature app based on type
        /// </summary>
        /// <param name="_featType">Type of ml feature</param>
        public void StopApp(MLFEAT_TYPE _featType)
        {
            Console.WriteLine("StopApp app:" + _featType.ToString());

            // Unlike SendMessage this uses FirstOrDefault, so an unknown feature falls through the
            // null check; a null Key in the map would throw here.
            var appLauncher = IpcNamedPipeServers.Where(x => x.Key.TYPE.Equals(_featType)).FirstOrDefault().Key;
            // A launcher that has already stopped keeps its entries and raises no
            // ClientDisconnected.
            if (appLauncher != null && appLauncher.IsRunning)
            {
                var ipcServer = IpcNamedPipeServers[appLauncher];
                if (ipcServer != null)
                {
                    ipcServer.Stop();
                    ipcServer = null;
                }

                // Both maps are cleared before the process is stopped, so lookups during shutdown
                // already see the feature as gone.
                IpcNamedPipeServers.Remove(appLauncher);
                PipeIdFeatureDict.Remove(_featType);

                appLauncher.Stop();
                ClientDisconnected?.Invoke(this, _featType);
            }
        }

        public async Task SendMessage(MLFEAT_TYPE _featType, string message)
        {
            // First throws InvalidOperationException when the feature has no entry; callers must
            // check before sending.
            var appLauncher = IpcNamedPipeServers.Where(x => x.Key.TYPE.Equals(_featType)).First().Key;
            if (appLauncher != null && appLauncher.IsRunning)
            {
                var ipcServer = IpcNamedPipeServers[appLauncher];
                if (ipcServer != null)
                {
                    // IsConnected is nullable; .Value throws if the pipe stream was never created.
                    if (ipcServer.IsConnected.Value)
                    {
                        Console.WriteLine("SendMessage :" + message);
                        ipcServer.Write(message);
                    }
                }
            }
        }

        /// <summary>
        /// Dispose PipeServerMgr
        /// </summary>
        public void Dispose()
        {
            foreach (var kvp in IpcNamedPipeServers)
            {
                var ipcServer = kvp.Value;
                if (ipcServer != null)
                {
                    ipcServer.Dispose();
                    ipcServer = null;
                }

                // Every launcher is stopped whether or not it still runs; the maps are cleared
                // only after the loop, so they are not modified while being enumerated.
                kvp.Key.Stop();
            }

            IpcNamedPipeServers.Clear();
            PipeIdFeatureDict.Clear();
        }

        /// <summary>
        /// Kills running app(s)
        /// </summary>
        /// <param name="appExecName">Name of the ml app</param>
        private void KillApp(string appExecName)
        {
            var appName = Path.GetFileNameWithoutExtension(appExecName);
            // Matches by process name without extension, so every process with that name is
            // killed, not only ones started here.
            foreach (var proc in Process.GetProcesses().Where(pr => pr.ProcessName == appName))
            {
                // The launch waits up to 500 ms for each killed process to end; one that has
                // exited meanwhile, or may not be killed, is passed over.
                try
                {
                    proc.Kill();
                    proc.WaitForExit(500);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
