using Newtonsoft.Json;
using System.Collections.Generic;

namespace TELVAREN.BravaFen.Runner.Service
{
    [JsonObject]
    public class CommCmd
    {
        [JsonProperty("type")] public string type;
        [JsonProperty("data")] public List<Data> data;
    }
}
