// Stand-in for Woof.Ipc (no registry serves it): a small client over a named pipe; each message is its byte length (4 bytes, little-endian) and its bytes.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Woof.Ipc
{
    public class IpcClient : IDisposable
    {
        private readonly string _pipeName;
        private NamedPipeClientStream _pipe;
        private CancellationTokenSource _cancellation;

        public event EventHandler ClientStarted;
        public event EventHandler ClientStopped;
        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event EventHandler<BinaryMessageEventArgs> MessageReceived;
        public event EventHandler<Exception> MessageLoopException;

        public bool IsConnected
        {
            get { return _pipe != null && _pipe.IsConnected; }
        }

        public IpcClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        /// <summary>
        /// Connects in the background and reads messages until the server goes or Stop is called.
        /// </summary>
        public void Start()
        {
            if (_cancellation != null)
            {
                return;
            }
            _cancellation = new CancellationTokenSource();
            _pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            ClientStarted?.Invoke(this, EventArgs.Empty);
            Task.Run(() => MessageLoop(_pipe, _cancellation.Token));
        }

        private async Task MessageLoop(NamedPipeClientStream pipe, CancellationToken token)
        {
            try
            {
                await pipe.ConnectAsync(token);
                ServerConnected?.Invoke(this, EventArgs.Empty);
                byte[] header = new byte[4];
                while (!token.IsCancellationRequested)
                {
                    await pipe.ReadExactlyAsync(header, token);
                    byte[] message = new byte[BitConverter.ToInt32(header, 0)];
                    await pipe.ReadExactlyAsync(message, token);
                    MessageReceived?.Invoke(this, new BinaryMessageEventArgs(message));
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (EndOfStreamException)
            {
                ServerDisconnected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessageLoopException?.Invoke(this, ex);
            }
        }

        public async Task SendAsync(byte[] message)
        {
            byte[] header = BitConverter.GetBytes(message.Length);
            await _pipe.WriteAsync(header, 0, header.Length);
            await _pipe.WriteAsync(message, 0, message.Length);
            await _pipe.FlushAsync();
        }

        public void Stop()
        {
            if (_cancellation == null)
            {
                return;
            }
            _cancellation.Cancel();
            _pipe.Dispose();
            _cancellation = null;
            ClientStopped?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
