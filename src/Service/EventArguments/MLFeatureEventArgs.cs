/*
 * Event data saying which ML feature to act on and whether to start it or not.
 */
using TELVAREN.BravaFen.Runner.Utils;
using System;

namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    public class MLFeatureEventArgs : EventArgs
    {
        public MLFEAT_TYPE Type { get; set; }
        public bool start { get; set; }

        /// <summary>
        /// Copies both arguments into the settable properties.
        /// </summary>
        public MLFeatureEventArgs(MLFEAT_TYPE _type, bool _start)
        {
            Type = _type;
            start = _start;
        }
    }
}
