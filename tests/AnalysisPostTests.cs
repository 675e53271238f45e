using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Service;
using TELVAREN.BravaFen.Runner.Utils;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>
    /// Classes in this collection share the static server setting, and xUnit runs them one at a
    /// time.
    /// </summary>
    [Collection("Server")]
    public class AnalysisPostTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public AnalysisPostTests(ServerFixture server)
        {
            _server = server;
            // The server setting is static and each class has its own fixture, so every test
            // instance points it back at this class's server.
            TestEnvironment.UseServer(server.Url);
        }

        [Fact]
        public async Task QueuedResultsArriveWithTheDeviceIdTypeAndValue()
        {
            await RegisterManagerApiModel.DeviceRegisterRequest("owner@example.com", "hall-device", "Hall");
            AnalyzerPostTask posts = new AnalyzerPostTask() { DeviceId = "hall-device" };

            posts.Enqueue(new PostItem() { Timestamp = 1, MlFeatType = MLFEAT_TYPE.PEOPLE_COUNT, Result = 4L });
            posts.Enqueue(new PostItem() { Timestamp = 2, MlFeatType = MLFEAT_TYPE.AUDIO_APP, Result = "speech" });
            posts.Enqueue(new PostItem() { Timestamp = 3, MlFeatType = MLFEAT_TYPE.FACE_MASK_DETECTION_APP, Result = true });

            JArray results = new JArray();
            DateTime deadline = DateTime.Now.AddSeconds(15);
            // Posting runs in the background; poll for up to 15 seconds until all three results
            // are visible.
            while (results.Count < 3 && DateTime.Now < deadline)
            {
                await Task.Delay(50);
                results = JArray.Parse(await _server.Get("/dashboard/results?deviceId=hall-device"));
            }
            // Results must keep enqueue order, and each value keeps its JSON type: number, string
            // or boolean.
            Assert.Equal(
                "[{\"type\":\"PEOPLE_COUNT\",\"value\":4,\"timestamp\":1},{\"type\":\"AUDIO_APP\",\"value\":\"speech\",\"timestamp\":2},{\"type\":\"FACE_MASK_DETECTION_APP\",\"value\":true,\"timestamp\":3}]",
                results.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
