using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.BravaFen.Runner.Cyviren.ViewModel;
using TELVAREN.BravaFen.Runner.Utils;
using Xunit;

namespace BravaFen.Tests
{
    [Collection("Server")]
    public class RegistrationTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public RegistrationTests(ServerFixture server)
        {
            _server = server;
            TestEnvironment.UseServer(server.Url);
        }

        [Fact]
        public async Task RegistersANewDeviceFromTheAnalyticsPage()
        {
            // The app registers under the id UUIDHelper gives, so the test reads the same id.
            string deviceId = UUIDHelper.GetUniqueId();
            AnalyticsViewModel analytics = new AnalyticsViewModel();
            RegDeviceData registered = null;
            analytics.RegisteredDeviceEvent += (s, e) => registered = e;
            await TestEnvironment.Until(() => analytics.CurrAnalyticsViewModel is VibeDeviceRegisterViewModel);
            VibeDeviceRegisterViewModel form = (VibeDeviceRegisterViewModel)analytics.CurrAnalyticsViewModel;

            form.DeviceName = "Front desk";
            form.EmailAddress = "not-an-address";
            // An invalid address keeps the button disabled. Running the command anyway only shows
            // a warning, keeps the form, and sends nothing to the server.
            Assert.False(form.IsRegisterDeviceEnabled);
            form.RegisterDeviceCommand.Execute(null);
            Assert.Equal("Error: Please enter a valid email address!", form.WarningMsg);
            Assert.Same(form, analytics.CurrAnalyticsViewModel);
            Assert.Equal(HttpStatusCode.NotFound, (await _server.Dashboard.GetAsync("/dashboard/device?deviceId=" + deviceId)).StatusCode);

            form.EmailAddress = "owner@example.com";
            form.RegisterDeviceCommand.Execute(null);
            // A valid address switches to the mail page at once, before the registration event
            // arrives.
            Assert.IsType<DeviceMailRedirectViewModel>(analytics.CurrAnalyticsViewModel);
            await TestEnvironment.Until(() => registered != null);

            Assert.True(registered.IsRegistered);
            Assert.Equal(deviceId, registered.DeviceId);
            JObject device = JObject.Parse(await _server.Get("/dashboard/device?deviceId=" + deviceId));
            Assert.Equal("owner@example.com", (string)device["email"]);
            Assert.Equal("Front desk", (string)device["deviceName"]);
            // Exactly one token is stored for the device, and it is the one the event reported.
            Assert.Equal(new[] { registered.DeviceToken }, device["tokens"].ToObject<string[]>());
            // The address is saved to cred.txt under the user directory; Trim ignores a trailing
            // newline.
            Assert.Equal("owner@example.com", File.ReadAllText(Helper.GetUserDir() + "\\BravaFen\\cred.txt").Trim());
        }
    }
}
