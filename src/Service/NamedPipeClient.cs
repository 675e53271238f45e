using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Listens on the program's named pipe in the background from its construction; each line
    /// that comes is a number, raised as the sender of PipeMessageReceived.
    /// </summary>
    public class NamedPipeClient
    {
        private const string PipeName = "BravaFenRunnerPipe";

        public enum PIPE_MESSAGES
        {
            CLOSE_PROCESS = 1
        }

        public event EventHandler PipeMessageReceived;

        public NamedPipeClient()
        {
            Task.Run(Listen);
        }

        private void Listen()
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.In))
                {
                    pipe.Connect();
                    using (StreamReader reader = new StreamReader(pipe))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            int message;
                            if (int.TryParse(line, out message))
                            {
                                PipeMessageReceived?.Invoke(message, EventArgs.Empty);
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                Console.WriteLine("NamedPipeClient: " + ex.Message);
            }
        }
    }
}
