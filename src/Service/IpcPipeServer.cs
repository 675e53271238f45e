using TELVAREN.BravaFen.Runner.Utils;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading.Tasks;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Named pipe server and supports 1 ipc client
    /// </summary>
    public class IpcPipeServer : IDisposable
    {
        #region Private variables

        private NamedPipeServerStream namedPipeServer;
        private BackgroundWorker backgroundWorker;
        private StreamReader streamReader;
        private StreamWriter streamWriter;
        /// <summary>
        /// Read by the worker thread and written by Start/Stop on other threads.
        /// </summary>
        private bool _keepRunning;

        protected static readonly ILog log = LogManager.GetLogger(typeof(IpcPipeServer));

        #endregion

        #region Events

        public event EventHandler Started;
        public event EventHandler<string> MessageReceived;

        #endregion

        #region Properties

        /// <summary>
        /// Null only if the pipe stream was never created; callers unwrapping with .Value depend on
        /// it being set.
        /// </summary>
        public bool? IsConnected => namedPipeServer?.IsConnected;
        public string PipeName { get; private set; }
        public MLFEAT_TYPE Type { get; private set; }

        #endregion

        public IpcPipeServer(MLFEAT_TYPE _type, string _pipename)
        {
            Console.WriteLine("IpcServer _pipeName:" + _pipename);

            PipeName = _pipename;
            Type = _type;

            var pipeSecurity = new PipeSecurity();
            // Grants read/write only to the current domain user, so processes under other accounts
            // cannot open the pipe.
            pipeSecurity.AddAccessRule(new PipeAccessRule(Environment.UserDomainName + "\\" + Environment.UserName, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));

            // Allows one instance, so only one client may attach to this pipe name; message mode
            // with 64 KB in and out buffers.
            namedPipeServer = NamedPipeServerStreamAcl.Create(PipeName, PipeDirection.InOut, 1,
                PipeTransmissionMode.Message, PipeOptions.Asynchronous, 65536, 65536, pipeSecurity);
            streamReader = new StreamReader(namedPipeServer);
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.WorkerSupportsCancellation = true;

            streamWriter = new StreamWriter(namedPipeServer);

            // The connection wait runs on a pool thread after one second, so the constructor
            // returns before any client attaches; WaitForConnection then blocks that thread until
            // one does.
            Task.Delay(1000).ContinueWith((t) =>
            {
                Console.WriteLine("After 1000 ms wait for connection of client timestamp:" + DateTime.Now.Ticks.ToString());

                //Wait for client to connect before allowing any data transfer between them
                namedPipeServer.WaitForConnection();

                Console.WriteLine("After connection from client timestamp:" + DateTime.Now.Ticks.ToString());

                if (namedPipeServer.IsConnected)
                {
                    Console.WriteLine("IpcServer OnConnected send event");
                    // Started is raised on the pool thread; handlers must marshal to the UI thread
                    // themselves.
                    Started?.Invoke(this, null);
                }
            });
        }

        /// <summary>
        /// Start IPC named pipe server to peek for client message
        /// </summary>
        public void Start()
        {
            Console.WriteLine("IpcServer Start Reader in background");

            _keepRunning = true;
            // RunWorkerAsync throws if the worker is still busy, so calling Start twice without
            // the loop ending is an error.
            backgroundWorker?.RunWorkerAsync();
        }

        /// <summary>
        /// Stop IPC named pipe server
        /// </summary>
        public void Stop()
        {
            Console.WriteLine("IpcServer Stop Reader");

            _keepRunning = false;
            // The loop only checks _keepRunning, so a ReadLine already blocked keeps the worker
            // alive until data arrives or the pipe closes.
            backgroundWorker?.CancelAsync();
        }

        /// <summary>
        /// Worker thead method to peek into pipeline and send back any data received
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Console.WriteLine("IpcServer BackgroundWorker_DoWork _keepRunning:" + _keepRunning.ToString());

            // While connected this spins without pausing between reads; when not connected it
            // busy-waits.
            while (_keepRunning)
            {
                if (namedPipeServer == null) continue;
                if (namedPipeServer.IsConnected)
                {
                    if (namedPipeServer != null && namedPipeServer.IsConnected && namedPipeServer.CanRead)
                    {
                        // Read from pipe client
                        string line = streamReader.ReadLine();
                        Console.WriteLine("read from pipe client: " + line);

                        // No line means the client closed its end: let it go and wait for the
                        // next one.
                        if (line == null)
                        {
                            namedPipeServer.Disconnect();
                            namedPipeServer.WaitForConnection();
                            continue;
                        }

                        MessageReceived?.Invoke(this, line);
                    }
                }
            }
        }

        /// <summary>
        /// Write message to client
        /// </summary>
        /// <param name="message">Message to send</param>
        public void Write(string message)
        {
            Console.WriteLine("IpcServer Write:" + message);

            if (namedPipeServer.IsConnected && namedPipeServer.CanWrite)
            {
                streamWriter.Write(message);
                // Outgoing messages end with a NUL character, while incoming ones are split on
                // line breaks; the client must use both conventions.
                streamWriter.Write('\0');
                streamWriter.Flush();
            }
        }

        /// <summary>
        /// Dispose Ipc server
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("IpcServer Dispose");

            Stop();

            // Closing the writer flushes it, which only a connected pipe takes, and closing either
            // stream closes the pipe and with it the client's connection; so the writer goes
            // first, and only while a client is connected.
            if (streamWriter != null && namedPipeServer.IsConnected)
            {
                streamWriter.Close();
            }
            if (streamReader != null)
            {
                streamReader.Close();
            }
            if (namedPipeServer != null)
            {
                namedPipeServer.Dispose();
            }
        }
    }
}
