using System;
using System.IO;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.Service.Components;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Records a short WAV clip from the default microphone for each request and stores it in the
    /// audio database.
    /// </summary>
    public class AudioRecorderTaskUWP : QueueTask<CamFrameItem>
    {
        private const int ClipMilliseconds = 5000;
        private readonly BlobsDBHandler _dbHandler;

        public event EventHandler<CamFrameItem> DoneEvt;

        public AudioRecorderTaskUWP(BlobsDBHandler dbHandler)
        {
            _dbHandler = dbHandler;
        }

        protected override async Task Process(CamFrameItem item)
        {
            bool saved = false;
            try
            {
                using (MemoryStream clip = await RecordClip())
                {
                    saved = _dbHandler.SaveMediaStream(item.SessionId, clip, item.Timestamp, DB_DATA_TYPE.TYPE_AUDIO).success;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("AudioRecorderTaskUWP recording failed: " + ex.Message);
            }
            item.FrameCapResult = saved ? eFrameCapResult.CAPTURE_OK : eFrameCapResult.CAPTURE_FAILED;
            DoneEvt?.Invoke(this, item);
        }

        private static async Task<MemoryStream> RecordClip()
        {
            using (MediaCapture capture = new MediaCapture())
            using (InMemoryRandomAccessStream recording = new InMemoryRandomAccessStream())
            {
                await capture.InitializeAsync(new MediaCaptureInitializationSettings() { StreamingCaptureMode = StreamingCaptureMode.Audio });
                await capture.StartRecordToStreamAsync(MediaEncodingProfile.CreateWav(AudioEncodingQuality.High), recording);
                await Task.Delay(ClipMilliseconds);
                await capture.StopRecordAsync();

                MemoryStream clip = new MemoryStream();
                recording.Seek(0);
                await recording.AsStreamForRead().CopyToAsync(clip);
                return clip;
            }
        }
    }
}
