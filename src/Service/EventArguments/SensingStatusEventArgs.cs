/*
 * Event data pairing a training flag with a sensing state that starts at NONE.
 */
using System;

namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    public class SensingStatusEventArgs : EventArgs
    {
        public bool IsTraining { get; set; }
        public SENSING_STATE State { get; set; } = SENSING_STATE.NONE;
    }
}
