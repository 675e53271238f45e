using System;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Types;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Posts each queued analysis result to the server with the device id.
    /// </summary>
    public class AnalyzerPostTask : QueueTask<PostItem>
    {
        public string DeviceId { get; set; }

        public override void Enqueue(PostItem item)
        {
            base.Enqueue(item);
            ProcessQueue();
        }

        protected override async Task Process(PostItem item)
        {
            ExtendedAPIResponse response = await RegisterManagerApiModel.Call(RegisterManagerApiModel.Client.postAnalysisResult(new AnalysisResultBody()
            {
                deviceId = DeviceId,
                type = item.MlFeatType.ToString(),
                value = item.Result,
                timestamp = item.Timestamp
            }));
            Console.WriteLine("AnalyzerPostTask posted {0} result, success: {1}", item.MlFeatType, response.IsSuccessStatusCode);
        }
    }
}
