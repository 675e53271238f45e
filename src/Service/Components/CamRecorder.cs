/*
 * Records video from one camera, found by a hardware-id substring in its DirectShow device path,
 * into a file chosen per session. Start creates or reuses a VideoCapturePlayer and queues the
 * setup onto that player's own dispatcher thread. The setup sets the file, device, widest
 * resolution and frame rate, starts playing, and arms a timer that calls Stop when the capture
 * period ends. Stop cancels the timer and detaches the player. On the player's thread it then
 * stops and disposes the player and raises RecordStatusEvtHandler. The session id, id, file name
 * and start time are kept in fields that the status event reads later.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;

using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service.Components
{   
    public class CamRecorder : IRecorder, IDisposable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CamRecorder));

        private VideoCapturePlayer VideoCapturePlayer;
        private string startTime = "";

        /// <summary>
        /// Matched as a case-sensitive substring of each device path, so any path that contains it
        /// counts as the camera.
        /// </summary>
        public static readonly string CBMS_CAMERA_HWID_PATH = "vid_203a&pid_fff9"; 
        
        public event RecordStatusEventHandler RecordStatusEvtHandler;

        /// <summary>
        /// Scans every video input device and finishes the loop even after a match. It gives false
        /// when none matches or when listing the devices throws, and lets no exception out.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                try
                {
                    List<DirectShowLib.DsDevice> devices = MultimediaUtil.VideoInputDevices.ToList();
                    bool isFound = false;
                    for (int ii = 0; ii < devices.Count; ii++)
                    {
                        DirectShowLib.DsDevice device = devices[ii];
                        try
                        {
                            Console.WriteLine("Device Path : " + device.DevicePath);                            
                            if (device != null && device.DevicePath.Contains(CBMS_CAMERA_HWID_PATH))
                            {
                                isFound = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A device whose path cannot be read is passed over.
                            continue;
                        }                        
                    }
                    return isFound;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
                return false;
            }
        }        

        /// <summary>
        /// Returns the first device whose path contains the hardware id, or null when none does or
        /// listing fails. Start hands this result straight to the player.
        /// </summary>
        private DirectShowLib.DsDevice CBMSDevice
        {
            get
            {
                try
                {
                    List<DirectShowLib.DsDevice> devices = MultimediaUtil.VideoInputDevices.ToList();
                    for(int ii=0; ii<devices.Count; ii++)
                    {
                        DirectShowLib.DsDevice device = devices[ii];
                        try
                        {
                            Console.WriteLine("Device Path : " + device.DevicePath);
                            if (device != null && device.DevicePath.Contains(CBMS_CAMERA_HWID_PATH))
                            {
                                return device;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A device whose path cannot be read is passed over.
                            continue;
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }

                return null;
            }
        }

        public CamRecorder()
        {
        }

        /// <summary>
        /// These three fields are written by Start and read only when Stop raises the status event.
        /// </summary>
        private string sessionId = "";
        private string id = "";
        private string currFilename = "";
        public void Start(string _sid, string _id, int _captureSecs, double _fps, bool isForTraining, string access_token)
        {
            Console.WriteLine("VideoCapture start");
            if (VideoCapturePlayer == null)
            {
                VideoCapturePlayer = new VideoCapturePlayer();
            }
            // The setup works on this player even when a Stop takes it off the recorder before
            // the setup runs.
            VideoCapturePlayer player = VideoCapturePlayer;

            // The setup below is queued to the player's Dispatcher, so the player's
            // single-threaded-apartment thread has to exist before BeginInvoke is called.
            player.EnsureThread(ApartmentState.STA);

            player.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The output path comes from the session id, so two recordings in one session get
                // whatever path StorageUtil returns for that id.
                currFilename = StorageUtil.GetStoragePath(_sid);
                player.FileName = currFilename;

                player.VideoCaptureDevice = CBMSDevice;

                List<Resolution> resolutions = MultimediaUtil.GetAllAvailableResolution(player.VideoCaptureDevice).ToList();
                // Picks the widest listed resolution and keeps its own height. For example, from
                // 640x480, 1280x720 and 1920x1080 it picks 1920x1080. If two entries share the
                // widest width, the first listed wins.
                var resolution = resolutions.FirstOrDefault(p => p.Width == resolutions.Max(r => r.Width));

                player.DesiredWidth = resolution.Width;
                player.DesiredHeight = resolution.Height;
                player.UseYuv = false;
                // The cast drops the fraction, so 29.97 fps becomes 29.
                player.FPS = (int)_fps;

                player.Play();
                player.NewVideoSample += VideoCapturePlayer_NewVideoSample;

                // Built with a callback, so it starts at once on the player's thread. For example,
                // 90 seconds gives a 1:30 clip. A recording started again drops its earlier timer
                // first.
                KillTimer();
                // Because this runs inside the queued action, Dispatcher.CurrentDispatcher is the
                // player's thread, so the tick runs there too.
                _captureTimer = new DispatcherTimer(new TimeSpan(0, 0, _captureSecs),
                    DispatcherPriority.Normal,
                    delegate
                    {
                        KillTimer();

                        // The event raised by this Stop reports the id field set by Start, not
                        // this argument.
                        Stop(_id);
                        
                        _captureTimer = null;
                    },
                    Dispatcher.CurrentDispatcher);
            }));

            // Taken on the calling thread when the setup is queued, before the player has started
            // playing.
            startTime = Helper.ToSortableString(DateTime.Now);

            sessionId = _sid;
            id = _id;
        }

        private DispatcherTimer _captureTimer = null;
        private void KillTimer()
        {
            if (_captureTimer != null)
            {
                _captureTimer.Stop();
                _captureTimer = null;
            }
        }
               
        private void VideoCapturePlayer_NewVideoSample(object sender, VideoSampleArgs e)
        {
        }

        /// <summary>
        /// Can be called from the caller's thread or from the timer tick on the player's thread.
        /// Both paths run the same steps.
        /// </summary>
        public void Stop(string _id)
        {
            Console.WriteLine("VideoCapture stop");
            // A stop before the capture period ends also ends its timer, so that timer cannot stop
            // a later recording.
            KillTimer();
            // The player is taken off the recorder at once, so a Start right after builds a fresh
            // one, and this one is stopped and disposed on its own thread. With no player there
            // is nothing to stop.
            VideoCapturePlayer player = Interlocked.Exchange(ref VideoCapturePlayer, null);
            if (player == null)
            {
                return;
            }
            player.Dispatcher.BeginInvoke(new Action(() =>
            {
                player.Stop();
                player.Dispose();

                // Raised on the player's thread, so handlers run there. Success is always true and
                // Message is always OK, whatever happened during the recording.
                this.RecordStatusEvtHandler?.Invoke(this, new RecordStatusEventArgs()
                {
                    SessionId = sessionId,
                    Id = id,
                    Filename = currFilename,
                    Success = true,
                    Type = "video",
                    StartTime = startTime,
                    EndTime = Helper.ToSortableString(DateTime.Now),
                    Message = "OK"
                });

            }));
        }

        /// <summary>
        /// Disposes the current player on the calling thread. It does not cancel the timer or raise
        /// the status event. After a Stop the field is already null, so this does nothing.
        /// </summary>
        public void Dispose()
        {
            if (VideoCapturePlayer != null)
            {
                VideoCapturePlayer.Dispose();
                VideoCapturePlayer = null;
            }
        }
    }
}
