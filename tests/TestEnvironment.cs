using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>
    /// The tests that point the program at a server, one at a time: the setting is the process's
    /// environment. HOME goes to a folder of the tests' own, since the program keeps files there.
    /// </summary>
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class TestEnvironment
    {
        static TestEnvironment()
        {
            string home = Path.Combine(Path.GetTempPath(), "bravafen-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public static void UseServer(string url)
        {
            Environment.SetEnvironmentVariable("BRAVAFEN_SERVER", url);
        }

        public static async Task Until(Func<bool> condition, int seconds = 15)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting");
                await Task.Delay(50);
            }
        }
    }
}
