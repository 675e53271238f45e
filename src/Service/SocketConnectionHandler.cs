/*
 * Manages one Socket.IO connection to a server given at Start, with a token passed as a connection
 * parameter. Start builds the client and attaches its handlers only when none exists, then calls
 * Connect, which makes up to five connect attempts. A connection raises StartedEvt; an error or a
 * server-side close raises StoppedEvt, while an aborted connection starts a new Connect. Messages
 * on the configured event name reach subscribers through MessageRecvdEvt, and outgoing objects are
 * emitted as joinClass, message or an event name the caller picks. Stop and Dispose close the
 * connection and drop the client, so a later Start builds a new one.
 */
using TELVAREN.BravaFen.Runner.Utils;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Timers;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class SocketConnectionHandler : IDisposable
    {
        public string SocketServerUrl { get; private set; } = "";
        /// <summary>
        /// Reads as the enum value 0 when no client exists, otherwise as the client's own state.
        /// </summary>
        public SocketIOClient.SocketIOState State => FlowSocketClient == null ? 0 : FlowSocketClient.State;
        private SocketIO FlowSocketClient;
        /// <summary>
        /// Raised with the raw response for each message on the event name registered in Start.
        /// </summary>
        public event SocketIOClient.EventHandler MessageRecvdEvt;
        public event SocketIOClient.EventHandler CbmsMessageRecvdEvt;
        public event SocketIOClient.EventHandler CbmsCameraStateEvt;

        public event EventHandler StartedEvt;
        public event EventHandler StoppedEvt;

        public SocketConnectionHandler()
        {

        }

        /// <summary>
        /// A null or empty url returns with no effect. When a client already exists it keeps its
        /// first url and token: a later call updates SocketServerUrl but only reconnects the
        /// existing client.
        /// </summary>
        public void Start(string url, string token)
        {
            if (string.IsNullOrEmpty(url)) return;

            SocketServerUrl = url;

            if (FlowSocketClient == null)
            {
                // The token travels as a connection parameter named token.
                FlowSocketClient = new SocketIO(SocketServerUrl)
                {
                    Parameters = new Dictionary<string, string>()
                {
                    { "token", token }
                }
                };
                FlowSocketClient.OnClosed += FlowSocketClient_OnClosed;
                FlowSocketClient.OnConnected += FlowSocketClient_OnConnected;
                FlowSocketClient.OnError += FlowSocketClient_OnError;
                FlowSocketClient.On(AppConstants.CBMS_SOCKET_MSG, FlowSocketClient_OnMessageEvt);
            }

            Connect();
        }

        public void Stop()
        {
            Dispose();
        }

        public void Send(Newtonsoft.Json.Linq.JObject jsonMessage)
        {
            SendMessage(jsonMessage);
        }

        /// <summary>
        /// Builds a JSON object with type login and the five caller values under classId, flowId,
        /// user, user_id and class_name, then emits it as joinClass.
        /// </summary>
        public void LoginToSocket(string classId, string flowId, string userName, string userId, string className)
        {
            var logInRequest = new JObject();
            logInRequest.Add("type", "login");
            logInRequest.Add("classId", classId);
            logInRequest.Add("flowId", flowId);
            logInRequest.Add("user", userName);
            logInRequest.Add("user_id", userId);
            logInRequest.Add("class_name", className);

            SendJoinMessage(logInRequest);
        }

        /// <summary>
        /// Emits nothing when no client exists; as async void, the caller does not wait for the
        /// emit.
        /// </summary>
        private async void SendJoinMessage(JObject msg)
        {
            Console.WriteLine("SocketConnectionHandler SendJoinMessage jobject:" + msg?.ToString());

            if (FlowSocketClient != null)
            {
                await FlowSocketClient.EmitAsync("joinClass", msg);
            }
        }

        /// <summary>
        /// Backs Send: emits the object under the event name message, or does nothing without a
        /// client.
        /// </summary>
        private async void SendMessage(JObject msg)
        {
            Console.WriteLine("SocketConnectionHandler SendMessage jobject:" + msg?.ToString());

            if (FlowSocketClient != null)
            {
                Console.WriteLine("SocketConnectionHandler SendMessage FlowSocketClient != null jobject:" + msg?.ToString());
                await FlowSocketClient.EmitAsync("message", msg);
            }
        }

        /// <summary>
        /// Waits 100 ms after the emit, or at once when there is no client; as async void, this
        /// wait does not hold up the caller.
        /// </summary>
        public async void SendEventMessage(string eventName, JObject msg)
        {
            Console.WriteLine($"SocketConnectionHandler SendEventMessage evt:{eventName} jobject:{msg}");

            if (FlowSocketClient != null)
            {
                await FlowSocketClient.EmitAsync(eventName, msg);
            }

            await Task.Delay(100);
        }

        /// <summary>
        /// Passes the raw response to MessageRecvdEvt subscribers, if there are any.
        /// </summary>
        private void FlowSocketClient_OnMessageEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("FlowSocketClient_OnMessageEvent with args:" + args.Text);

            if (MessageRecvdEvt != null)
            {
                MessageRecvdEvt(args);
            }
        }

        private void FlowSocketClient_OnCbmsMessageEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("FlowSocketClient_OnCbmsMessageEvent with args:" + args.Text);

            if (CbmsMessageRecvdEvt != null)
            {
                CbmsMessageRecvdEvt(args);
            }
        }

        private void FlowSocketClient_OnCbmsCameraStateEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("FlowSocketClient_OnCbmsCameraStateEvt with args:" + args.Text);

            if (CbmsCameraStateEvt != null)
            {
                CbmsCameraStateEvt(args);
            }
        }

        /// <summary>
        /// Any socket error is reported to subscribers as a stop through StoppedEvt.
        /// </summary>
        private void FlowSocketClient_OnError(SocketIOClient.Arguments.ResponseArgs obj)
        {
            Console.WriteLine("FlowSocketClient_OnError");
            if (StoppedEvt != null)
            {
                StoppedEvt(this, EventArgs.Empty);
            }
        }

        private void FlowSocketClient_OnReceivedEvent(string arg1, SocketIOClient.Arguments.ResponseArgs arg2)
        {
            Console.WriteLine("FlowSocketClient_OnReceivedEvent");
        }

        private void FlowSocketClient_OnConnected()
        {
            Console.WriteLine("Connected to server");
            if (StartedEvt != null)
            {
                StartedEvt(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only two close reasons act: a server-side close raises StoppedEvt, and an aborted
        /// connection starts a new round of connect attempts; every other reason is only logged.
        /// </summary>
        private void FlowSocketClient_OnClosed(ServerCloseReason reason)
        {
            Console.WriteLine("Server connection closed");

            if (reason == ServerCloseReason.ClosedByServer)
            {
                Console.WriteLine("Connection closed by server");
                if (StoppedEvt != null)
                {
                    StoppedEvt(this, EventArgs.Empty);
                }
            }
            else if (reason == ServerCloseReason.Aborted)
            {
                Console.WriteLine("Connection aborted, reconnecting");
                Connect();
            }
        }

        /// <summary>
        /// Calls ConnectAsync up to five times. A WebSocketException waits 2000 ms before the next
        /// try, and any other exception retries at once. Example: three WebSocketExceptions and
        /// then a success spend about 6 s waiting, with three counted failures.
        /// </summary>
        private async void Connect()
        {
            int maxAttempts = 5;
            int counter = 0;
            bool isConnected = false;
            while (counter < maxAttempts)
            {
                try
                {
                    await FlowSocketClient.ConnectAsync();

                    // The loop ends after the first call that does not throw, even if the state is
                    // not Connected; in that case the message below is logged and no further tries
                    // follow.
                    isConnected = FlowSocketClient.State == SocketIOClient.SocketIOState.Connected;
                    break;
                }
                catch (WebSocketException webSocketException)
                {
                    Console.WriteLine(webSocketException.Message);

                    await Task.Delay(2000);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                counter++;
            }

            if (!isConnected)
            {
                Console.WriteLine($"Tried to reconnect {maxAttempts} times, unable to connect to the server");
            }
        }

        /// <summary>
        /// Starts closing the connection and then clears the client reference, so State reads 0 and
        /// the send methods emit nothing until Start builds a new client.
        /// </summary>
        public void Dispose()
        {
            Disconnect();

            if (FlowSocketClient != null)
            {
                FlowSocketClient = null;
            }
        }

        /// <summary>
        /// CloseAsync is started on the current client before this method first yields, so clearing
        /// the reference right after the call in Dispose does not stop the close.
        /// </summary>
        private async void Disconnect()
        {
            if (FlowSocketClient != null)
            {
                await FlowSocketClient.CloseAsync();
            }
        }
    }
}
