/*
 * Event data for a camera request: ids, record and capture flags, a duration, a frame rate and an
 * access token, all set through one constructor.
 */
using System;

namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    public class CameraEventArgs : EventArgs
    {
        public string sid { get; set; }
        public string id { get; set; }
        public bool record { get; set; }
        public bool capture { get; set; }
        public int duration { get; set; }
        public double fps { get; set; }
        public string access_token { get; set; }

        /// <summary>
        /// Only the id and the two flags are required; omitted arguments leave sid and token empty,
        /// duration at 10 and fps at 1.
        /// </summary>
        public CameraEventArgs(string _id, bool _record, bool _capture, string _sid="", int _duration=10, double _fps=1, string _token="")
        {
            id = _id;
            record = _record;
            capture = _capture;
            sid = _sid;
            duration = _duration;
            fps = _fps;
            access_token = _token;
        }
    }
}
