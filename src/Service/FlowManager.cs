/*
 * Connects the local RunnerCommServer, the capture tasks and the server socket. A frame or audio
 * request from the comm server is queued on the matching capture task, and each task's DoneEvt
 * becomes a JSON reply sent back through the comm server. Analysis results from the comm server
 * are queued on AnalyzerPostTask tagged with the current device id. The socket starts once
 * StartSocketConnection supplies the token and device id, and reports readiness, registration and
 * status requests through this class's events; Start and Stop only drive the comm server.
 */
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.Service.Components;
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using System;
using System.Security;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class FlowManager : IDisposable
    {
        RunnerCommServer CommServer ;
        /// <summary>
        /// Holds the last camera-state message; it is replaced on every SendCameraState call.
        /// </summary>
        JObject jobj;
        /// <summary>
        /// All three capture tasks share this one instance, and so its three database files.
        /// </summary>
        BlobsDBHandler FramesDBHandler;
        FrameGrabberTaskUWP FrameTask;
        FrameGrabberTaskUWP FaceMaskTask;
        AudioRecorderTaskUWP AudioRecTask;
        AnalyzerPostTask AnalysisPostTask;
        private SocketConnectionHandler ConnectionHandler;

        public event EventHandler<bool> socketReadyEvt;
        public event EventHandler<bool> serverRegisteredEvt;
        public event EventHandler onGetDeviceRequest;

        /// <summary>
        /// True only while the handler exists and reports Connected; a handler that is still
        /// connecting counts as not connected.
        /// </summary>
        public bool isConnected => ConnectionHandler != null && ConnectionHandler.State == SocketIOClient.SocketIOState.Connected;

        /// <summary>
        /// Starts the connection when it is not up; when it is already connected it only raises
        /// socketReadyEvt with true, so listeners get the ready signal again.
        /// </summary>
        internal void Initialize()
        {
            if(ConnectionHandler == null || !isConnected)
            {
                //not intialized yet
                InitConnHandler();
            }else
            if(isConnected ) {
                //already initialized and connected
                socketReadyEvt?.Invoke(this, true);
            }
        }

        /// <summary>
        /// Both start empty and are set only by StartSocketConnection; until then the socket starts
        /// with an empty token and analysis posts carry an empty device id.
        /// </summary>
        string deviceToken = string.Empty, deviceId=string.Empty;
        public FlowManager()
        {

            // SetupStorage is called before the StorageUtil values passed to the handler below are
            // read.
            StorageUtil.SetupStorage();
            CommServer = new RunnerCommServer();
            CommServer.OnFrameRequested += CommServer_OnFrameRequested;

            CommServer.OnAudioAnalysisRespEvt += CommServer_OnAudioAnalysisRespEvt;

            CommServer.OnPeopleCountAnalysisRespEvt += CommServer_OnPeopleCountAnalysisRespEvt;
            CommServer.OnFaceMaskViolationRespEvt += CommServer_OnFaceMaskViolationRespEvt;


            FramesDBHandler = new BlobsDBHandler(StorageUtil.VibeAIDBStorageLocation, StorageUtil.BravaFenFramesDBStorageName, StorageUtil.BravaFenAudioDBStorageName, StorageUtil.BravaFenFaceMaskDBStorageName);
            FrameTask = new FrameGrabberTaskUWP(FramesDBHandler);
            FrameTask.DoneEvt += FrameTask_DoneEvt;

            FaceMaskTask = new FrameGrabberTaskUWP(FramesDBHandler);
            FaceMaskTask.DoneEvt += FaceMaskTask_DoneEvt;

            AudioRecTask = new AudioRecorderTaskUWP(FramesDBHandler);
            AudioRecTask.DoneEvt += AudioRecTask_DoneEvt;

            // Created here but not started; InitConnHandler starts it once StartSocketConnection
            // or Initialize is called.
            ConnectionHandler = new SocketConnectionHandler();
            AnalysisPostTask = new AnalyzerPostTask();
        }

        /// <summary>
        /// Copies the current deviceId onto the shared post task before each enqueue, so an id set
        /// later by StartSocketConnection applies to results arriving after it. Item1 is the
        /// timestamp and Item2 the bool result.
        /// </summary>
        private void CommServer_OnFaceMaskViolationRespEvt(object sender, Tuple<long, bool> e)
        {
            AnalysisPostTask.DeviceId = deviceId;
            AnalysisPostTask.Enqueue(new PostItem()
            {
                Timestamp = e.Item1,
                MlFeatType = MLFEAT_TYPE.FACE_MASK_DETECTION_APP,
                Result = e.Item2
            });
        }

        /// <summary>
        /// Same path as face-mask results, with the long Item2 as the result.
        /// </summary>
        private void CommServer_OnPeopleCountAnalysisRespEvt(object sender, Tuple<long, long> e)
        {
            AnalysisPostTask.DeviceId = deviceId;
            AnalysisPostTask.Enqueue(new PostItem()
            {
                Timestamp = e.Item1,
                MlFeatType = MLFEAT_TYPE.PEOPLE_COUNT,
                Result = e.Item2
            });
        }

        /// <summary>
        /// Sends cameraStatus ATTACH or DETACH with type DEVICE_STATUS. ConnectionHandler must
        /// exist, so after Dispose this needs Initialize to have created a new handler first.
        /// </summary>
        internal void SendCameraState(bool attached)
        {
            if(jobj != null)
            {
                jobj = null;
            }
            jobj = new JObject();
            jobj.Add("cameraStatus", (attached) ? "ATTACH" : "DETACH");
            jobj.Add("type", "DEVICE_STATUS");
            ConnectionHandler.Send(jobj);
        }

        /// <summary>
        /// Same path again, with a string result.
        /// </summary>
        private void CommServer_OnAudioAnalysisRespEvt(object sender, Tuple<long, string> e)
        {
            AnalysisPostTask.DeviceId = deviceId;
            AnalysisPostTask.Enqueue(new PostItem()
            {
                Timestamp = e.Item1,
                MlFeatType = MLFEAT_TYPE.AUDIO_APP,
                Result = e.Item2
            });
        }

        /// <summary>
        /// After Dispose the handler is null, so a new one is created here. Start gets the current
        /// deviceToken each time the socket is not connected; the log shows only whether a token is
        /// set.
        /// </summary>
        private void InitConnHandler()
        {

            if (ConnectionHandler == null)
            {
                ConnectionHandler = new SocketConnectionHandler();
            }
            if (isConnected)
            {
                socketReadyEvt?.Invoke(this, true);
            }
            else
            {
                Console.WriteLine("RunnerApp: InitConnHandler Url:" + UrlUtils.BravaFenSocket_URL);
                Console.WriteLine("RunnerApp: InitConnHandler DeviceToken set:" + !string.IsNullOrEmpty(deviceToken));
                ConnectionHandler.Start(UrlUtils.BravaFenSocket_URL, deviceToken);
                // This branch runs on every reconnect, so each handler is detached before it is
                // attached again and every event fires once.
                ConnectionHandler.StartedEvt -= ConnectionHandler_StartedEvt;
                ConnectionHandler.StoppedEvt -= ConnectionHandler_StoppedEvt;
                ConnectionHandler.MessageRecvdEvt -= ConnectionHandler_MessageRecvdEvt;
                ConnectionHandler.CbmsMessageRecvdEvt -= ConnectionHandler_CbmsMessageRecvdEvt;
                ConnectionHandler.CbmsCameraStateEvt -= ConnectionHandler_CbmsCameraStateEvt;
                ConnectionHandler.StartedEvt += ConnectionHandler_StartedEvt;
                ConnectionHandler.StoppedEvt += ConnectionHandler_StoppedEvt;
                
                ConnectionHandler.MessageRecvdEvt += ConnectionHandler_MessageRecvdEvt;
                ConnectionHandler.CbmsMessageRecvdEvt += ConnectionHandler_CbmsMessageRecvdEvt;
                ConnectionHandler.CbmsCameraStateEvt += ConnectionHandler_CbmsCameraStateEvt;

            }

        }

        private void ConnectionHandler_CbmsCameraStateEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("ConnectionHandler_CbmsCameraStateEvt text:" + args.Text);
            // Parse throws on empty or non-JSON text; the parsed object is not used.
            JObject.Parse(args.Text);
        }

        /// <summary>
        /// Only logs; the text is not parsed.
        /// </summary>
        private void ConnectionHandler_CbmsMessageRecvdEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("ConnectionHandler_CbmsMessageRecvdEvt text:" + args.Text);
        }

        /// <summary>
        /// Started and Stopped map to socketReadyEvt with true and false.
        /// </summary>
        private void ConnectionHandler_StartedEvt(object sender, EventArgs e)
        {
            Console.WriteLine("ConnectionHandler_StartedEvt ");
            socketReadyEvt?.Invoke(this, true);
        }

        /// <summary>
        /// The token and id are stored before Initialize because InitConnHandler passes deviceToken
        /// to Start; a new token only takes effect when the socket is not already connected.
        /// </summary>
        internal void StartSocketConnection(string _token,string _deviceId)
        {
            deviceToken = _token;
            deviceId = _deviceId;
            Initialize();
        }

        private void ConnectionHandler_MessageRecvdEvt(SocketIOClient.Arguments.ResponseArgs args)
        {
            Console.WriteLine("ConnectionHandler_MessageRecvdEvt text:" + args.Text);
            // Null or empty text is dropped before deserializing.
            if (string.IsNullOrEmpty(args.Text))
                return;

            // Deserialization throws on text that is not JSON, and a JSON null yields a null
            // message, which is skipped below.
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<RegisterDataRespModel>(args.Text);

            if(message != null)
            {

                // Type is matched exactly and case-sensitively: DEVICE_REGISTRATION forwards
                // Data.Registered, GET_DEVICE_STATUS raises onGetDeviceRequest with null
                // arguments, and any other type is ignored.
                if(message.Type.Equals("DEVICE_REGISTRATION"))
                {
                    //continue registration process
                    serverRegisteredEvt?.Invoke(this, message.Data.Registered) ;
                }
                else
                if(message.Type.Equals("GET_DEVICE_STATUS"))
                {
                    //server requested device status
                    onGetDeviceRequest?.Invoke(this, null);
                }
                
            }
        }

        private void ConnectionHandler_StoppedEvt(object sender, EventArgs e)
        {
            Console.WriteLine("ConnectionHandler_StoppedEvt");
            socketReadyEvt?.Invoke(this, false);
        }

        /// <summary>
        /// Sends to the feature stored on the item, so hand-gesture and people-count captures,
        /// which share FrameTask, each answer their own feature; time echoes the request timestamp
        /// and start_meeting is always true.
        /// </summary>
        private void FrameTask_DoneEvt(object sender, CamFrameItem e)
        {

            JObject jobj = new JObject();
            // A failed capture is sent as code 2011 and a good one as 2000.
            // Requests are queued with CAPTURE_FAILED, so the code depends on what the task writes
            // back before DoneEvt.
            jobj.Add("code", ((e.FrameCapResult == eFrameCapResult.CAPTURE_FAILED) ? 2011: 2000));
            jobj.Add("time", e.Timestamp);
            jobj.Add("session_id", e.SessionId);
            jobj.Add("start_meeting", true);
            
            CommServer.SendMessage(e.MlFeatType,jobj);
        }

        /// <summary>
        /// Same payload and code rule as FrameTask_DoneEvt, for face-mask captures.
        /// </summary>
        private void FaceMaskTask_DoneEvt(object sender, CamFrameItem e)
        {

            JObject jobj = new JObject();
            jobj.Add("code", ((e.FrameCapResult == eFrameCapResult.CAPTURE_FAILED) ? 2011 : 2000));
            jobj.Add("time", e.Timestamp);
            jobj.Add("session_id", e.SessionId);
            jobj.Add("start_meeting", true);

            CommServer.SendMessage(e.MlFeatType,jobj);
        }


        /// <summary>
        /// Audio recordings also report through CamFrameItem, with the same payload and code rule.
        /// </summary>
        private void AudioRecTask_DoneEvt(object sender, CamFrameItem e)
        {

            JObject jobj = new JObject();
            jobj.Add("code", ((e.FrameCapResult == eFrameCapResult.CAPTURE_FAILED) ? 2011 : 2000));
            jobj.Add("time", e.Timestamp);
            jobj.Add("session_id", e.SessionId);
            jobj.Add("start_meeting", true);

            CommServer.SendMessage(e.MlFeatType,jobj );
        }

        /// <summary>
        /// mlFeatId is cast to MLFEAT_TYPE without a range check, so any id outside the four
        /// handled features reaches default and is only logged. HAND_GESTURE and PEOPLE_COUNT both
        /// go to FrameTask's queue.
        /// </summary>
        private void CommServer_OnFrameRequested(object sender, FrameReqModel e)
        {
            MLFEAT_TYPE mlfeat = (MLFEAT_TYPE) e.mlFeatId;
            switch (mlfeat)
            {
                case MLFEAT_TYPE.HAND_GESTURE:
                    Console.WriteLine("CommServer_OnFrameRequested ml feat type hand gesture");
                    FrameTask.Enqueue(new CamFrameItem()
                    {
                        Timestamp = e.time,
                        SessionId = e.sessionId,
                        MlFeatType = mlfeat,
                        FrameCapResult = eFrameCapResult.CAPTURE_FAILED
                    });

                    if (FrameTask.IsActiveJob)
                    {
                        FrameTask.ProcessQueue();
                    }
                    break;
                case MLFEAT_TYPE.PEOPLE_COUNT:
                    Console.WriteLine("CommServer_OnFrameRequested ml feat type people count");
                    FrameTask.Enqueue(new CamFrameItem()
                    {
                        Timestamp = e.time,
                        SessionId = e.sessionId,
                        MlFeatType = mlfeat,
                        FrameCapResult = eFrameCapResult.CAPTURE_FAILED
                    });

                    if (FrameTask.IsActiveJob)
                    {
                        FrameTask.ProcessQueue();
                    }
                    break;
                case MLFEAT_TYPE.AUDIO_APP:
                    Console.WriteLine("CommServer_OnFrameRequested ml feat type audio");
                    AudioRecTask.Enqueue(new CamFrameItem()
                    {
                        Timestamp = e.time,
                        SessionId = e.sessionId,
                        MlFeatType = mlfeat,
                        FrameCapResult = eFrameCapResult.CAPTURE_FAILED
                    });
                    if (AudioRecTask.IsActiveJob)
                    {
                        AudioRecTask.ProcessQueue();
                    }
                    break;
                case MLFEAT_TYPE.FACE_MASK_DETECTION_APP:
                    Console.WriteLine("CommServer_OnFrameRequested ml feat type face mask violation");
                    FaceMaskTask.Enqueue(new CamFrameItem()
                    {
                        Timestamp = e.time,
                        SessionId = e.sessionId,
                        MlFeatType = mlfeat,
                        FrameCapResult = eFrameCapResult.CAPTURE_FAILED
                    });
                    if (FaceMaskTask.IsActiveJob)
                    {
                        FaceMaskTask.ProcessQueue();
                    }
                    break;
                default:
                    Console.WriteLine("CommServer_OnFrameRequested Invalid ml feat type");
                    break;
            }
                

            

            
        }


        /// <summary>
        /// Stops the comm server before disposing it and nulls both fields, so Start, Stop and
        /// Enable do nothing afterwards, while Initialize would build a new socket handler.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("FlowManager Dispose");
            if(CommServer != null)
            {
                CommServer.Stop();
                CommServer.Dispose();
                CommServer = null;
            }
            if(ConnectionHandler != null)
            {
                ConnectionHandler.Dispose();
                ConnectionHandler = null;
            }
        }

        public void Start()
        {
            Console.WriteLine("FlowManager Start");
            if (CommServer != null)
            {
                CommServer.Start();
            }
            
        }
        /// <summary>
        /// async void: callers cannot await the change or catch its exceptions.
        /// </summary>
        public async void Enable(MLFEAT_TYPE app, bool enable)
        {
            Console.WriteLine("FlowManager Enable: "+ enable);
            if(CommServer != null)
            {
                await CommServer.Enable(app, enable);
            }
        }
        /// <summary>
        /// Enables each feature listed in AppConstants.APP_FEATURE_EXE_DICT in turn, each awaited
        /// before the next; like Enable, callers cannot wait for it to finish.
        /// </summary>
        public async void EnableAll()
        {
            Console.WriteLine("FlowManager EnableAll");
            if (CommServer != null)
            {
                foreach (var appMlFeat in AppConstants.APP_FEATURE_EXE_DICT)
                {
                    await CommServer.Enable(appMlFeat.Key, true);
                }
            }
        }

        public void Stop()
        {
            Console.WriteLine("FlowManager Stop");
            if (CommServer != null)
                CommServer.Stop();
        }

        /// <summary>
        /// Only logs the event's type and start value.
        /// </summary>
        internal void HandleApp(MLFeatureEventArgs args)
        {
            Console.WriteLine("FlowManager HandleApp {0}:{1}",args.Type,args.start);
        }
    }
}
