using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Service;
using Xunit;

namespace BravaFen.Tests
{
    [Collection("Server")]
    public class LiveLinkTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;
        /// <summary>
        /// Each test gets its own manager because xUnit constructs the class once per test.
        /// </summary>
        private readonly DeviceManager _manager = new DeviceManager();
        /// <summary>
        /// A concurrent queue is used because the status event may be raised off the test thread.
        /// </summary>
        private readonly ConcurrentQueue<bool> _socketStates = new ConcurrentQueue<bool>();

        public LiveLinkTests(ServerFixture server)
        {
            _server = server;
            TestEnvironment.UseServer(server.Url);
            _manager.socketStatusChangedEvt += (s, ready) => _socketStates.Enqueue(ready);
        }

        [Fact]
        public async Task LinkComesUpAndCarriesTheServersRequests()
        {
            await RegisterManagerApiModel.DeviceRegisterRequest("owner@example.com", "lobby-device", "Lobby");
            string token = ((TokenData)(await RegisterManagerApiModel.GenerateToken("lobby-device")).Content).token;
            bool? registered = null;
            _manager.serverRegisteredEvt += (s, e) => registered = e;
            // The camera is reported off, which the dashboard then shows as "DETACH".
            _manager.onGetDeviceRequest += (s, e) => _manager.SendCameraState(false);

            _manager.Initialise();
            _manager.StartSocketConnection(token, "lobby-device");
            // Wait for a ready report before checking the connection state.
            await TestEnvironment.Until(() => _socketStates.Contains(true));
            Assert.True(_manager.IsSocketConnected());

            JObject status = JObject.Parse(await _server.Get("/dashboard/device-status?deviceId=lobby-device"));
            Assert.Equal("DETACH", (string)status["cameraStatus"]);

            // The dashboard withdraws the registration, and the manager must raise
            // serverRegisteredEvt with false.
            await _server.Dashboard.PostAsync("/dashboard/registration?deviceId=lobby-device&registered=false", null);
            await TestEnvironment.Until(() => registered == false);
            _manager.Terminate();
        }

        [Fact]
        public async Task AnUnknownTokenGetsNoLink()
        {
            _manager.Initialise();
            _manager.StartSocketConnection("not-a-token", "stranger-device");

            await TestEnvironment.Until(() => _socketStates.Contains(false));
            Assert.False(_manager.IsSocketConnected());
            // A refused token must never report the link as ready.
            Assert.DoesNotContain(true, _socketStates);

            // A second try after the refusal is reported once, like the first.
            int refusals = _socketStates.Count;
            _manager.StartSocketConnection("not-a-token", "stranger-device");
            await TestEnvironment.Until(() => _socketStates.Count > refusals);
            // The extra second lets any late duplicate reports arrive. For example, with one
            // refusal the first time, the total must be exactly 2.
            await Task.Delay(1000);
            Assert.Equal(2 * refusals, _socketStates.Count);
            _manager.Terminate();
        }
    }
}
