/*
 * Event payload that describes one finished recording attempt.
 */
using System;

namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    public class RecordStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Type is the only property with a default, "video"; the other strings stay null until a
        /// caller sets them.
        /// </summary>
        public string Type { get; set; } = "video";
        public bool IsForTraining { get; set; }
        public string AccessToken { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Success and Message carry the outcome, so a handler can tell a failed recording from a
        /// saved one.
        /// </summary>
        public bool Success { get; set; }
        public string Message { get; set; }

        public string Id { get; set; }
        public string SessionId { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
