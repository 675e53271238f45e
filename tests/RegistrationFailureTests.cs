using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.Cyviren.ViewModel;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>
    /// There is no fixture here, but the class still rewrites the shared server setting, so it
    /// joins the serial collection.
    /// </summary>
    [Collection("Server")]
    public class RegistrationFailureTests
    {
        /// <summary>
        /// The OS picks an unused port, which is then released, so requests to it find no listener.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static async Task<RegDeviceData> RegisterFromTheAnalyticsPage()
        {
            AnalyticsViewModel analytics = new AnalyticsViewModel();
            RegDeviceData result = null;
            analytics.RegisteredDeviceEvent += (s, e) => result = e;
            // The register form is shown asynchronously after construction.
            await TestEnvironment.Until(() => analytics.CurrAnalyticsViewModel is VibeDeviceRegisterViewModel);

            VibeDeviceRegisterViewModel form = (VibeDeviceRegisterViewModel)analytics.CurrAnalyticsViewModel;
            form.EmailAddress = "owner@example.com";
            form.DeviceName = "Front desk";
            form.RegisterDeviceCommand.Execute(null);

            await TestEnvironment.Until(() => result != null);
            return result;
        }

        [Fact]
        public async Task RegisteringWhileTheServerIsUnreachableReportsAFailure()
        {
            TestEnvironment.UseServer("http://localhost:" + FreePort());

            RegDeviceData result = await RegisterFromTheAnalyticsPage();
            Assert.False(result.IsRegistered);
            // A failed registration reports an empty token, not null.
            Assert.Equal(string.Empty, result.DeviceToken);
        }

        [Fact]
        public async Task ARegistrationThatGetsNoTokenReportsAFailure()
        {
            // A server that takes the registration but fails the token request.
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                Task serving = Task.Run(async () =>
                {
                    // Disposing the listener at the end of the using block stops this loop.
                    while (server.IsListening)
                    {
                        HttpListenerContext context = await server.GetContextAsync();
                        string path = context.Request.Url.AbsolutePath;
                        // Reporting the device as absent lets registration go on to the token
                        // request.
                        string body = path == "/v1/device/isExist" ? "{\"data\":{\"deviceExist\":false}}" : "{}";
                        // Only the token request fails; every other path gets 200 with an empty
                        // object.
                        context.Response.StatusCode = path == "/v1/socket/generateToken" ? 500 : 200;
                        context.Response.ContentType = "application/json";
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
                // The listener prefix needs its trailing slash, and the server setting does not.
                TestEnvironment.UseServer(url.TrimEnd('/'));

                RegDeviceData result = await RegisterFromTheAnalyticsPage();
                Assert.False(result.IsRegistered);
                Assert.Equal(string.Empty, result.DeviceToken);
            }
        }
    }
}
