/*
 * Recording component that reports results through RecordStatusEvtHandler and must be disposed
 * after use.
 */
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using System;

namespace TELVAREN.BravaFen.Runner.Service.Components
{
    public interface IRecorder : IDisposable
    {
        event RecordStatusEventHandler RecordStatusEvtHandler;

        /// <summary>
        /// Start takes a capture length, a frame rate, a training flag and an access token; Stop
        /// takes only the id.
        /// </summary>
        void Start(string _sid, string _id, int _captureSecs, double fps, bool isForTraining, string access_token);
        void Stop(string _id);
    }
}
