using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.BravaFen.Runner.Utils;
using TELVAREN.BravaFen.Runner;
using TELVAREN.BravaFen.Runner.Service;
using Xunit;

namespace BravaFen.Tests
{
    public class RunnerCommServerTests
    {
        /// <summary>
        /// A new server per test keeps _raised empty at the start.
        /// </summary>
        private readonly RunnerCommServer _server = new RunnerCommServer();
        private readonly List<string> _raised = new List<string>();

        public RunnerCommServerTests()
        {
            // Each handler appends a line, so _raised records which events fired and in what
            // order.
            _server.OnFrameRequested += (s, e) => _raised.Add("frame " + e.mlFeatId + " " + e.sessionId);
            _server.OnPeopleCountAnalysisRespEvt += (s, e) => _raised.Add("people " + e.Item1 + " " + e.Item2);
            _server.OnAudioAnalysisRespEvt += (s, e) => _raised.Add("audio " + e.Item1 + " " + e.Item2);
            _server.OnFaceMaskViolationRespEvt += (s, e) => _raised.Add("mask " + e.Item1 + " " + e.Item2);
        }

        [Fact]
        public void RoutesFrameRequestsAndEachFeaturesResult()
        {
            // A request with code 3000 raises a frame request; responses are routed by feat_id to
            // the people, audio or mask event.
            _server.ParseCommand("{\"type\":\"request\",\"code\":3000,\"feat_id\":1001,\"time\":5,\"session_id\":\"s1\"}");
            _server.ParseCommand("{\"type\":\"response\",\"feat_id\":1001,\"timestamp\":7,\"peopleCount\":3}");
            _server.ParseCommand("{\"type\":\"response\",\"feat_id\":1002,\"timestamp\":8,\"audioAnalysis\":\"speech\"}");
            _server.ParseCommand("{\"type\":\"response\",\"feat_id\":1003,\"timestamp\":9,\"violation\":true}");

            // The boolean joins as "True" through string concatenation.
            Assert.Equal(new[] { "frame 1001 s1", "people 7 3", "audio 8 speech", "mask 9 True" }, _raised);
        }

        [Fact]
        public void DropsOtherCodesUntypedAndEmptyMessages()
        {
            // A non-3000 code, a missing type and an empty string must all be dropped without
            // throwing.
            _server.ParseCommand("{\"type\":\"request\",\"code\":1000,\"feat_id\":1001}");
            _server.ParseCommand("{\"code\":3000,\"feat_id\":1001}");
            _server.ParseCommand("");

            Assert.Empty(_raised);
        }

        [Fact]
        public async Task ASendThatFailsLeavesTheNextSendFree()
        {
            // No program of the feature runs, so the pipe manager refuses the send.
            await Assert.ThrowsAsync<InvalidOperationException>(() => _server.SendMessage(MLFEAT_TYPE.PEOPLE_COUNT, new JObject()));

            Task next = _server.SendMessage(MLFEAT_TYPE.PEOPLE_COUNT, new JObject());
            // The second send must finish within 5 seconds, so a failed send must not leave the
            // sender blocked.
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(5000)));
            await Assert.ThrowsAsync<InvalidOperationException>(() => next);
        }
    }
}
