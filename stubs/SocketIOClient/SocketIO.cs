// Stand-in for the older SocketIOClient API this program was written against; no registry serves it.
// It hands the connection on to the served SocketIOClient 3.0.6.
extern alias SocketIOv3;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SocketIOClient.Arguments;

namespace SocketIOClient
{
    public class SocketIO
    {
        private readonly string _url;
        private readonly Dictionary<string, EventHandler> _handlers = new Dictionary<string, EventHandler>();
        private SocketIOv3::SocketIOClient.SocketIO _client;

        public event Action OnConnected;
        public event Action<ServerCloseReason> OnClosed;
        public event Action<ResponseArgs> OnError;

        /// <summary>
        /// Sent as the connection's query; read when ConnectAsync first runs.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }

        public SocketIOState State { get; private set; }

        public SocketIO(string url)
        {
            _url = url;
            State = SocketIOState.None;
        }

        public void On(string eventName, EventHandler handler)
        {
            _handlers[eventName] = handler;
            if (_client != null)
            {
                Subscribe(eventName, handler);
            }
        }

        public async Task ConnectAsync()
        {
            if (_client == null)
            {
                _client = new SocketIOv3::SocketIOClient.SocketIO(_url, new SocketIOv3::SocketIOClient.SocketIOOptions()
                {
                    Query = Parameters,
                    Reconnection = false
                });
                _client.OnConnected += (s, e) =>
                {
                    State = SocketIOState.Connected;
                    OnConnected?.Invoke();
                };
                _client.OnDisconnected += (s, reason) =>
                {
                    State = SocketIOState.Closed;
                    OnClosed?.Invoke(ToCloseReason(reason));
                };
                _client.OnError += (s, message) =>
                {
                    OnError?.Invoke(new ResponseArgs() { Text = message });
                };
                foreach (var handler in _handlers)
                {
                    Subscribe(handler.Key, handler.Value);
                }
            }
            await _client.ConnectAsync();
        }

        /// <summary>
        /// Nothing is sent while the link is not up.
        /// </summary>
        public async Task EmitAsync(string eventName, object data)
        {
            if (State != SocketIOState.Connected)
            {
                return;
            }
            // Json.NET writes the object, so JObject payloads keep their shape.
            using (JsonDocument document = JsonDocument.Parse(JsonConvert.SerializeObject(data)))
            {
                await _client.EmitAsync(eventName, document.RootElement.Clone());
            }
        }

        public async Task CloseAsync()
        {
            if (_client != null)
            {
                await _client.DisconnectAsync();
            }
            State = SocketIOState.Closed;
        }

        private void Subscribe(string eventName, EventHandler handler)
        {
            _client.On(eventName, response =>
            {
                string text = response.Count > 0 ? response.GetValue(0).GetRawText() : string.Empty;
                handler(new ResponseArgs() { Text = text });
            });
        }

        private static ServerCloseReason ToCloseReason(string reason)
        {
            if (reason == "io server disconnect")
            {
                return ServerCloseReason.ClosedByServer;
            }
            if (reason == "io client disconnect")
            {
                return ServerCloseReason.ClosedByClient;
            }
            return ServerCloseReason.Aborted;
        }
    }
}
