// Stand-in for Woof.Ipc (no registry serves it): a small client over a named pipe; each message is its byte length (4 bytes, little-endian) and its bytes.
using System;

namespace Woof.Ipc
{
    public class BinaryMessageEventArgs : EventArgs
    {
        public byte[] Message { get; private set; }

        public BinaryMessageEventArgs(byte[] message)
        {
            Message = message;
        }
    }
}
