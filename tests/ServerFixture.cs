using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaFen.Tests
{
    /// <summary>
    /// Starts the server stand-in (stubs/server) on a free local port and stops it after the
    /// tests of a class.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public string Url { get; private set; }
        public HttpClient Dashboard { get; private set; }

        public ServerFixture()
        {
            string root = AppContext.BaseDirectory;
            // Walk up from the output directory until the solution file is found.
            while (!File.Exists(Path.Combine(root, "BravaFen.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            ProcessStartInfo start = new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Port 0 lets the OS choose; the server prints its URL on the first output line.
            start.Environment["PORT"] = "0";
            _server = Process.Start(start);
            string line = _server.StandardOutput.ReadLine();
            Url = line.Substring(line.IndexOf("http://", StringComparison.Ordinal));
            Dashboard = new HttpClient() { BaseAddress = new Uri(Url) };
            // This also points the shared server setting at this process.
            TestEnvironment.UseServer(Url);
        }

        public async Task<string> Get(string path)
        {
            return await Dashboard.GetStringAsync(path);
        }

        public void Dispose()
        {
            Dashboard.Dispose();
            // Kill ends the node process, which would otherwise keep running after the tests.
            _server.Kill();
            _server.Dispose();
        }
    }
}
