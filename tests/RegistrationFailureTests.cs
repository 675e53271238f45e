using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.Cyviren.ViewModel;
using Xunit;

namespace BravaFen.Tests
{
    [Collection("Server")]
    public class RegistrationFailureTests
    {
        [Fact]
        public async Task RegisteringWhileTheServerIsUnreachableReportsAFailure()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            TestEnvironment.UseServer("http://localhost:" + closedPort);

            AnalyticsViewModel analytics = new AnalyticsViewModel();
            RegDeviceData result = null;
            analytics.RegisteredDeviceEvent += (s, e) => result = e;
            await TestEnvironment.Until(() => analytics.CurrAnalyticsViewModel is VibeDeviceRegisterViewModel);

            VibeDeviceRegisterViewModel form = (VibeDeviceRegisterViewModel)analytics.CurrAnalyticsViewModel;
            form.EmailAddress = "owner@example.com";
            form.DeviceName = "Front desk";
            form.RegisterDeviceCommand.Execute(null);

            await TestEnvironment.Until(() => result != null);
            Assert.False(result.IsRegistered);
            Assert.Equal(string.Empty, result.DeviceToken);
        }
    }
}
