using Newtonsoft.Json;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class Data
    {
        [JsonProperty("key")] public string key;
        [JsonProperty("value")] public string value;
    }
}
