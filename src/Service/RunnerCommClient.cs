/*
 * Wraps a Woof.Ipc client on a fixed channel name that exchanges UTF-8 text. The constructor
 * attaches a handler to each client event; every handler logs and stores the latest status or
 * message in ReceivedText. Start must run before any text can go out, because Send drops text
 * while the client is not connected. Once the server connects, the client sends a JSON request for
 * UserInfo. Each incoming message passes to ParseCommand, which raises ExitEvt on the plain text
 * QUIT and otherwise reads the text as a CommCmd.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Woof.Ipc;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class RunnerCommClient : IDisposable
    {
        private IpcClient Client;
        /// <summary>
        /// Each status handler and each received message overwrite this, so it holds only the
        /// latest text, with a line break appended.
        /// </summary>
        public string ReceivedText { get; set; }

        public event EventHandler ExitEvt;

        /// <summary>
        /// Create an instance of IPC client for Ui and Runner communnication
        /// </summary>
        public RunnerCommClient()
        {
            this.Client = new IpcClient("BravaFenRunnerCommIPC");
            this.Client.ClientStarted += Client_ClientStarted;
            this.Client.ClientStopped += Client_ClientStopped;
            this.Client.ServerConnected += Client_ServerConnected;
            this.Client.ServerDisconnected += Client_ServerDisconnected;
            this.Client.MessageReceived += Client_MessageReceived;
            this.Client.MessageLoopException += Client_MessageLoopException;
        }
        /// <summary>
        /// Forwards a command in its JSON form through Send.
        /// </summary>
        private void RegistrationManager_SendCmdEvent(object sender, CommCmd cmd)
        {
            Send(JsonConvert.SerializeObject(cmd));
        }

        /// <summary>
        /// Start IPC client
        /// </summary>
        public void Start()
        {
            if (Client != null)
            {
                Client.Start();
            }
        }

        /// <summary>
        /// Stop IPC client
        /// </summary>
        public void Stop()
        {
            if (Client != null)
            {
                Client.Stop();
            }
        }
        /// <summary>
        /// Null or empty text is dropped before any send; as async void, this method returns to the
        /// caller before SendAsync finishes.
        /// </summary>
        public async void Send(string TextToSend)
        {
            Console.WriteLine("RunnerCommClient: Sending: " + TextToSend);

            if (string.IsNullOrEmpty(TextToSend)) return;

            if (Client != null && Client.IsConnected)
            {
               await this.Client.SendAsync(Encoding.UTF8.GetBytes(TextToSend));
            }
        }
        private void Client_ClientStarted(object sender, EventArgs e)
        {
            ReceivedText = $"RunnerCommClient: CLIENT STARTED.{Environment.NewLine}";
            Console.WriteLine(ReceivedText);
        }

        private void Client_ClientStopped(object sender, EventArgs e)
        {
            ReceivedText = $"RunnerCommClient: CLIENT STOPPED.{Environment.NewLine}";
            Console.WriteLine(ReceivedText);
        }

        private void Client_ServerConnected(object sender, EventArgs e)
        {
            ReceivedText = $"RunnerCommClient: Server connected.{Environment.NewLine}";
            Console.WriteLine(ReceivedText);

            // The first message after each connection is a request-type command with one data
            // entry keyed UserInfo and an empty value.
            var cmd = new CommCmd()
            {
                type = "request",
                data = new List<Data> { new Data { key = "UserInfo", value = "" } }
            };

            Send(JsonConvert.SerializeObject(cmd));
        }

        private void Client_ServerDisconnected(object sender, EventArgs e)
        {
            ReceivedText = $"RunnerCommClient: Server disconnected.{Environment.NewLine}";
            Console.WriteLine(ReceivedText);
        }

        private void Client_MessageReceived(object sender, BinaryMessageEventArgs e)
        {
            // Message bytes are decoded as UTF-8, the same encoding Send uses.
            string msg = Encoding.UTF8.GetString(e.Message);
            ReceivedText = $"{msg}{Environment.NewLine}";
            Console.WriteLine("RunnerCommClient received: " + ReceivedText);

            ParseCommand(msg);
        }

        /// <summary>
        /// Method to parse received IPC message
        /// </summary>
        /// <param name="msg">IPC string message</param>
        public void ParseCommand(string msg)
        {
            // Null or empty text is ignored; the exact string QUIT raises ExitEvt and stops here,
            // and any other text is read as JSON.
            if (string.IsNullOrEmpty(msg)) return;

            //Parse it and take appropriate actions

            if (msg.Equals("QUIT"))
            {
                if(ExitEvt != null)
                {
                    ExitEvt.Invoke(this, null);
                }
                return;
            }

            // Any text other than QUIT must be a JSON CommCmd whose type field decides the branch
            // below.
            var commcmd = JsonConvert.DeserializeObject<CommCmd>(msg);
            Console.WriteLine("ParseCommand type: " + commcmd.type);
            if (commcmd.type.Equals("request"))
            {
                Console.WriteLine("received request from server");
                // Data entries are examined only when the list is present and non-empty.
                if (commcmd.data != null && commcmd.data.Count > 0)
                {
                    var cmd = commcmd.data.FirstOrDefault(x => x.key.Equals("RequestType"));
                }
            }
        }

        private void Client_MessageLoopException(object sender, Exception e)
        {
            ReceivedText = $"RunnerCommClient: MESSAGE LOOP EXCEPTION: {e.Message}.{Environment.NewLine}";
            Console.WriteLine(ReceivedText);
        }

        /// <summary>
        /// Disposes the client once and clears the reference, so later Start, Stop and Send calls
        /// find no client and do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Client != null)
            {
                Client.Dispose();
                Client = null;
            }
        }
    }
}
