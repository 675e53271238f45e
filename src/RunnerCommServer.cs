using TELVAREN.BravaFen.Runner.Service;
using TELVAREN.BravaFen.Runner.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using System.Windows.Threading;
using System.Windows;

namespace TELVAREN.BravaFen.Runner
{
    /// <summary>
    /// Bridges the local pipe server and the UI; it parses JSON from helper processes and raises
    /// typed events for frame requests and per-feature analysis results.
    /// </summary>
    public class RunnerCommServer : IDisposable
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(RunnerCommServer));
        public event EventHandler<REventArgs> OnMessage;
        public event EventHandler<REventArgs> OnError;
        public event EventHandler<FrameReqModel> OnFrameRequested;

        public event EventHandler<Tuple<long, long>> OnPeopleCountAnalysisRespEvt;
        public event EventHandler<Tuple<long, string>> OnAudioAnalysisRespEvt;
        public event EventHandler<Tuple<long, bool>> OnFaceMaskViolationRespEvt;

        PipeServerMgr Server;
        /// <summary>
        /// Capacity one, so only one message is written to the pipes at a time and concurrent sends
        /// cannot interleave.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1,1);
        public RunnerCommServer()
        {
            Server = new PipeServerMgr();
            Server.ClientConnected += Server_ClientConnected;
            Server.ClientDisconnected += Server_ClientDisconnected;
            Server.MessageReceived += Server_MessageReceived;
        }

        private void Server_MessageReceived(object sender, string e)
        {
            ParseCommand(e);
        }

        private void Server_ClientDisconnected(object sender, MLFEAT_TYPE e)
        {
            System.Console.WriteLine("Client disconnected app:" + e.ToString());
        }

        /// <summary>
        /// async void, because it is an event handler; an exception thrown by SendMessage here is
        /// not observed by the raiser.
        /// </summary>
        private async void Server_ClientConnected(object sender, MLFEAT_TYPE e)
        {
            System.Console.WriteLine("Client connected app:" + e.ToString());
            var json = new JObject();
            json.Add("start_meeting", true);
            json.Add("time", 12345678);
            json.Add("session_id", Guid.NewGuid().ToString());
            json.Add("code", 1000);

            // Every newly connected helper is sent a start_meeting message with a fresh session id
            // straight away.
            await SendMessage(e, json);
        }

        internal async Task Enable(MLFEAT_TYPE app, bool enable)
        {
            if (enable)
            {
                Server.StartApp(app);
            }
            else
            {
                Server.StopApp(app);
            }
            // The fixed two-second pause after starting or stopping a helper delays the caller's
            // next step; shortening it changes timing for everything awaiting Enable.
            await Task.Delay(2000);
        }

        internal async Task SendMessage(MLFEAT_TYPE e, JObject msg)
        {
            // Released even when Server.SendMessage throws, so a failed send holds up no later one.
            await semaphoreSlim.WaitAsync();
            try
            {
                await Server.SendMessage(e, msg.ToString());
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public void Start()
        {
            System.Console.WriteLine("RunnerCommServer Start");
            if (Server != null)
            {
                Server.Start();
            }
            
        }

        public void Stop()
        {
            System.Console.WriteLine("RunnerCommServer Stop");
            if (Server != null)
            {
                Server.Stop();
            }
        }

        /// <summary>
        /// Routes on the "type" field: a "request" with code 3000 raises OnFrameRequested, and a
        /// "response" is dispatched by mlFeatId to one of the three result events. Other codes and
        /// types are dropped without notice.
        /// </summary>
        public void ParseCommand(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                Console.WriteLine("RunnerCommServer received empty message return");
                return;
            }
                
            // Malformed JSON throws out of this method; a literal "null" yields null and is
            // ignored.
            FrameReqModel frame = JsonConvert.DeserializeObject<FrameReqModel>(msg);
            if (frame != null)
            {
                if(!string.IsNullOrEmpty(frame.type))
                {
                    if(frame.type.Equals("request"))
                    {
                        Console.WriteLine(" request Code:" + frame.code.ToString() + " type:" + ((MLFEAT_TYPE)frame.mlFeatId).ToString());
                        if(frame.code == 3000)
                        {
                            Console.WriteLine("Code 3000 image or audio request");
                            OnFrameRequested?.Invoke(this, frame);
                        }
                    }
                    else if (frame.type.Equals("response"))
                    {
                        Console.WriteLine("RunnerCommServer response type: "+ frame.type);
                        if (frame.mlFeatId == (int)MLFEAT_TYPE.PEOPLE_COUNT)
                        {
                            OnPeopleCountAnalysisRespEvt?.Invoke(this, new Tuple<long, long>(frame.timestamp, frame.peopleCount));
                        }
                        else if(frame.mlFeatId == (int)MLFEAT_TYPE.AUDIO_APP)
                        {
                            OnAudioAnalysisRespEvt?.Invoke(this, new Tuple<long, string>(frame.timestamp, frame.audioAnalysis));
                        }
                        else if(frame.mlFeatId == (int)MLFEAT_TYPE.FACE_MASK_DETECTION_APP)
                        {
                            OnFaceMaskViolationRespEvt?.Invoke(this, new Tuple<long, bool>(frame.timestamp, frame.faceMaskViolation));
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Error! no type found in request");
                }
            }
        }

        /// <summary>
        /// Server is set to null so that Start, Stop and a second Dispose become no-ops afterwards.
        /// </summary>
        public void Dispose()
        {
            if(Server != null)
            {
                Server.Dispose();
                Server = null;
            }
        }
    }
}
