using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using TELVAREN.BravaFen.Runner.Service.Components;
using TELVAREN.BravaFen.Runner.Utils;
using TELVAREN.BravaFen.Runner.View;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// Takes the camera's current frame for each request and stores it: in the mask database for
    /// the face-mask feature, in the frames database otherwise.
    /// </summary>
    public class FrameGrabberTaskUWP : QueueTask<CamFrameItem>
    {
        private readonly BlobsDBHandler _dbHandler;

        public event EventHandler<CamFrameItem> DoneEvt;

        public FrameGrabberTaskUWP(BlobsDBHandler dbHandler)
        {
            _dbHandler = dbHandler;
        }

        protected override Task Process(CamFrameItem item)
        {
            bool saved = false;
            using (Bitmap frame = ExclusiveFrameGrabber.Instance.GetWebcamFrame())
            {
                if (frame != null)
                {
                    using (MemoryStream image = new MemoryStream())
                    {
                        frame.Save(image, ImageFormat.Jpeg);
                        DB_DATA_TYPE type = item.MlFeatType == MLFEAT_TYPE.FACE_MASK_DETECTION_APP ? DB_DATA_TYPE.TYPE_MASK_IMAGE : DB_DATA_TYPE.TYPE_IMAGE;
                        saved = _dbHandler.SaveMediaStream(item.SessionId, image, item.Timestamp, type).success;
                    }
                }
            }
            item.FrameCapResult = saved ? eFrameCapResult.CAPTURE_OK : eFrameCapResult.CAPTURE_FAILED;
            DoneEvt?.Invoke(this, item);
            return Task.CompletedTask;
        }
    }
}
