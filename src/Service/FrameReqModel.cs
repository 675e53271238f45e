/*
 * Describes one frame message as public fields that Newtonsoft.Json maps to and from the JSON keys
 * named in each JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class FrameReqModel
    {
        [JsonProperty("type")]
        public string type;

        [JsonProperty("timestamp")]
        public long timestamp;

        [JsonProperty("peopleCount")]
        public int peopleCount;

        [JsonProperty("audioAnalysis")]
        public string audioAnalysis;

        /// <summary>
        /// Bound to the key spelled exactly RoomAvaialbility, so changing that string changes which
        /// JSON key this field reads and writes.
        /// </summary>
        [JsonProperty("RoomAvaialbility")]
        public bool roomAvailability;

        /// <summary>
        /// Serialized under the key violation, not under the field's own name.
        /// </summary>
        [JsonProperty("violation")]
        public bool faceMaskViolation;

        [JsonProperty("code")]
        public int code;

        [JsonProperty("time")]
        public long time;

        [JsonProperty("session_id")]
        public string sessionId;

        /// <summary>
        /// Read from and written to feat_id.
        /// </summary>
        [JsonProperty("feat_id")]
        public int mlFeatId;
    }
}
