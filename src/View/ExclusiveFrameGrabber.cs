/*
 * Runs one native camera feed through a single, lazily created instance. Start initializes the
 * native side and starts a background worker. The worker finds the camera among Media Foundation
 * video capture devices by a fragment of its symbolic link and passes the index to the native
 * start. Start then caches the filter, tone and crop values that the native side reports.
 * GetWebcamFrame returns frames on demand only while feedStarted is set. When the native start
 * returns, the worker marks the feed disconnected, and a later WMI device-arrival event that finds
 * the camera connected again reruns the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using SharpDX.MediaFoundation;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.View
{
    public sealed class ExclusiveFrameGrabber
    {
        private static ExclusiveFrameGrabber instance = null;
        private static readonly object padlock = new object();
        public static bool fetchFrames = false;

        /// <summary>
        /// Holds -3 until a native start returns, which sets it to whatever value CppNative.Start
        /// reports.
        /// </summary>
        private int startReturnVal = -3;

        /// <summary>
        /// One worker serves the first start and every restart after a reconnect, and its DoWork is
        /// always StartPush.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();

        private ManagementEventWatcher watcher;
        private WqlEventQuery connectedQuery;

        public bool started;
        public bool setScale;
        public int scaleFactorX;
        public int scaleFactorY;
        public Bitmap bmp = null;
        public bool checkCameraConnection;

        /// <summary>
        /// These thumbnails are filled once by LoadThumbnails in the constructor, and each name
        /// ending in H is the highlighted variant of the same filter.
        /// </summary>
        public Bitmap bmpOrig = null;
        public Bitmap bmpGray = null;
        public Bitmap bmpVivid = null;
        public Bitmap bmpVWarm = null;
        public Bitmap bmpDrama = null;

        public Bitmap bmpOrigH = null;
        public Bitmap bmpGrayH = null;
        public Bitmap bmpVividH = null;
        public Bitmap bmpVWarmH = null;
        public Bitmap bmpDramaH = null;

        public Bitmap restoreIcon = null;

        private Image img = null;

        bool feedStarted = false;

        /// <summary>
        /// These defaults hold only until GetFrames overwrites them with values read back from the
        /// native side.
        /// </summary>
        private int videoParameter_Filter = 0;
        private double videoParameter_Brightness = -1;
        private double videoParameter_Contrast = -1;
        private double videoParameter_Details = -1;
        private int videoParameter_CropType = 0;
        private bool videoParameter_Mirror = true;
        private bool videoParameter_CropStretch = false;
        private int videoParameter_CropRectTop = 0;
        private int videoParameter_CropRectLeft = 0;
        /// <summary>
        /// Set only after a native start has returned, so a device-arrival event restarts the
        /// worker only after a feed has ended.
        /// </summary>
        private bool _isDisconnected;

        private ExclusiveFrameGrabber()
        {
            // The thumbnails load before the watcher is built, so a missing image file throws here
            // and no watcher or worker handler is ever set up.
            LoadThumbnails();

            watcher = new ManagementEventWatcher();
            // In Win32_DeviceChangeEvent, EventType 2 is a device arrival, so removals do not
            // reach the handler.
            connectedQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            watcher.EventArrived += new EventArrivedEventHandler(USBConnectedEvent);
            watcher.Query = connectedQuery;
            watcher.Start();


            // The worker is only wired here; GetFrames or USBConnectedEvent starts it later.
            worker.DoWork += new DoWorkEventHandler(StartPush);
        }

        /// <summary>
        /// Paths are relative to the working directory, so a process started from another directory
        /// gets a FileNotFoundException here and the constructor fails. Each file is let go once
        /// its bitmap is copied.
        /// </summary>
        private void LoadThumbnails()
        {
            img = Image.FromFile("ThumbnailOriginalHighlighted.png");
            bmpOrigH = new Bitmap(img);
            img.Dispose();
            img = Image.FromFile("ThumbnailOriginal.png");
            bmpOrig = new Bitmap(img);
            img.Dispose();

            img = Image.FromFile("ThumbnailGrayHighlighted.png");
            bmpGrayH = new Bitmap(img);
            img.Dispose();
            img = Image.FromFile("ThumbnailGray.png");
            bmpGray = new Bitmap(img);
            img.Dispose();

            img = Image.FromFile("ThumbnailVividHighlighted.png");
            bmpVividH = new Bitmap(img);
            img.Dispose();
            img = Image.FromFile("ThumbnailVivid.png");
            bmpVivid = new Bitmap(img);
            img.Dispose();

            img = Image.FromFile("ThumbnailVividWarmHighlighted.png");
            bmpVWarmH = new Bitmap(img);
            img.Dispose();
            img = Image.FromFile("ThumbnailVividWarm.png");
            bmpVWarm = new Bitmap(img);
            img.Dispose();

            img = Image.FromFile("ThumbnailDramaticHighlighted.png");
            bmpDramaH = new Bitmap(img);
            img.Dispose();
            img = Image.FromFile("ThumbnailDramatic.png");
            bmpDrama = new Bitmap(img);
            img.Dispose();

            img = Image.FromFile("RestoreIcon.png");
            restoreIcon = new Bitmap(img);
            img.Dispose();
        }
        /// <summary>
        /// Call this once per feed, because BackgroundWorker throws InvalidOperationException when
        /// RunWorkerAsync is called while it is still busy.
        /// </summary>
        public void Start()
        {
            feedStarted = true;
            GetFrames();
        }

        /// <summary>
        /// Runs on the WMI event thread. The flag is cleared before the 4.5 second wait, so any
        /// further arrival events during the wait skip the restart.
        /// </summary>
        private void USBConnectedEvent(object sender, EventArrivedEventArgs e)
        {
            CppNative.CheckCamConnection();
            if (CppNative.IsConnected() == 1 && _isDisconnected == true)
            {
                _isDisconnected = false;
                System.Threading.Thread.Sleep(4500);
                worker.RunWorkerAsync();
            }
        }

        public static ExclusiveFrameGrabber Instance
        {
            get
            {
                // The first caller to read Instance builds the grabber, which loads the image
                // files and starts the device watcher.
                if (instance == null)
                {
                    instance = new ExclusiveFrameGrabber();
                }

                return instance;
            }
        }

        private void GetFrames()
        {
            CppNative.Initialize();

            // The worker starts searching for the device before the parameter reads below run, so
            // the two happen at the same time.
            worker.RunWorkerAsync();

            // Restore previously stored parameters
            videoParameter_Filter = CppNative.GetFilter();
            videoParameter_Brightness = CppNative.GetBrightness();
            videoParameter_Contrast = CppNative.GetContrast();
            videoParameter_Details = CppNative.GetDetails();
            videoParameter_CropType = CppNative.GetCropType();
            videoParameter_Mirror = CppNative.IsMirrored() != 0;
            videoParameter_CropStretch = false;
            videoParameter_CropRectLeft = CppNative.GetRectLeft();
            // The native rectangle values are scaled down by four for the cached canvas position;
            // for example, a native left of 800 is cached as 200.
            videoParameter_CropRectLeft /= 4;
            videoParameter_CropRectTop = CppNative.GetRectTop();
            videoParameter_CropRectTop /= 4;
        }

        /// <summary>
        /// Returns null unless the feed flag is set and the native side reports a connection.
        /// Otherwise it copies frameBytes.size bytes from the native pointer and decodes them as an
        /// encoded image. The MemoryStream stays undisposed, which a GDI+ Bitmap built from a
        /// stream needs for its lifetime.
        /// </summary>
        public Bitmap GetWebcamFrame()
        {
            if (!feedStarted)
            {
                return null;
            }

            if (CppNative.IsConnected() == 0)
            {
                return null;
            }

            Bitmap bmp = null;

            do
            {
                ImageInfo frameBytes = new ImageInfo();
                CppNative.GetFrame(ref frameBytes);
                byte[] bytes = new byte[frameBytes.size];
                System.Runtime.InteropServices.Marshal.Copy(frameBytes.data, bytes, 0, frameBytes.size);
                bmp = new Bitmap(new MemoryStream(bytes));
            } while (bmp == null);

            return bmp;
        }

        private void StartPush(object sender, DoWorkEventArgs e)
        {
            int deviceIndex = -1;
            int loopCount = 0;
            // Makes up to five rounds, sleeping 500 ms after each miss, so it waits about 2.5 s in
            // all. If neither path fragment matches, -1 is passed to the native start.
            while (deviceIndex == -1 && loopCount < 5)
            {
                deviceIndex = GetCameraIndexForPartVIDPID(CamHelper.CBMS_CAMERA_DEVICE1_PATH);
                if (deviceIndex == -1)
                {
                    deviceIndex = GetCameraIndexForPartVIDPID(CamHelper.CBMS_CAMERA_DEVICE2_PATH);
                }
                if (deviceIndex == -1)
                {
                    System.Threading.Thread.Sleep(500);
                    loopCount++;
                }
            }
            
            feedStarted = true;
            // feedStarted is true only while this native call runs. Once it returns,
            // GetWebcamFrame yields null and _isDisconnected lets the next device arrival restart
            // the worker.
            startReturnVal = CppNative.Start(deviceIndex);
            feedStarted = false;
            checkCameraConnection = true;
            _isDisconnected = true;
            switch (startReturnVal)
            {
                case -2:
                    break;
                case -1:
                    break;
                case 0:
                    break;
            }
        }

        /// <summary>
        /// The match is a case-insensitive substring test on each symbolic link, and the first
        /// match in enumeration order wins. It returns -1 when nothing matches or no camera is
        /// attached.
        /// </summary>
        public static int GetCameraIndexForPartVIDPID(String partPath)
        {
            String[] cameras = ListOfAttachedCameras();

            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].ToLower().Contains(partPath.ToLower()))
                {
                    return i;
                }
            }

            return -1;
        }

        public static String[] ListOfAttachedCameras()
        {
            List<String> cameras = new List<string>();

            // A capacity of one is enough for the single source-type attribute, which limits
            // enumeration to video capture devices.
            MediaAttributes attr = new MediaAttributes(1);
            attr.Set(CaptureDeviceAttributeKeys.SourceType.Guid,
                     CaptureDeviceAttributeKeys.SourceTypeVideoCapture.Guid);

            foreach (Activate a in MediaFactory.EnumDeviceSources(attr))
            {
                String symLink = a.Get(CaptureDeviceAttributeKeys.SourceTypeVidcapSymbolicLink);
                cameras.Add(symLink);
                // Each activation object is released right after its symbolic link is read. With
                // no devices attached, the method returns an empty array.
                a.Dispose();
            }
            attr.Dispose();

            return cameras.ToArray();
        }

        public int SetFilter(int filter)
        {
            return CppNative.SetFilter(filter);
        }

        /// <summary>
        /// Clamps the origin so the crop box stays inside 1920x1080. For example, X=1800 with width
        /// 200 gives 2000 &gt; 1920, so X becomes 1800 - 80 - 1 = 1719, and the box then ends at
        /// 1919.
        /// </summary>
        public void ManualCrop(int X, int Y, int height, int width)
        {
            // Check if crop is off screen
            if (X < 0)
            {
                X = 0;
            }
            if (Y < 0)
            {
                Y = 0;
            }
            if (X + width > 1920)
            {
                X = X - ((X + width) - 1920) - 1;
            }
            if (Y + height > 1080)
            {
                Y = Y - ((Y + height) - 1080) - 1;
            }

            CppNative.ManualCrop(X, Y, height, width);
        }

        public void TurnOffCrop()
        {
            CppNative.TurnOffCrop();
        }

        public void SetDynamicCrop(bool val)
        {
            CppNative.SetDynamicCrop(val);
        }

        public void SetStretch(bool val)
        {
            CppNative.SetStretch(val);
        }

        /// <summary>
        /// These forwarders send a value straight to the native side and leave the cached
        /// videoParameter fields unchanged.
        /// </summary>
        public void Brightness(int val)
        {
            CppNative.Brightness(val);
        }

        public void Contrast(double val)
        {
            CppNative.Contrast(val);
        }

        public void Details(int val)
        {
            CppNative.Details(val);
        }

        public void MirrorFrame(bool val)
        {
            CppNative.Mirror(val);
        }

        public void EnableHD(bool val)
        {
            CppNative.EnableHD(val);
        }

        /// <summary>
        /// The getters and setters from here on only read and write the cached fields; none of them
        /// calls CppNative.
        /// </summary>
        public double GetContrast()
        {
            return videoParameter_Contrast;
        }

        public double GetBrightness()
        {
            return videoParameter_Brightness;
        }

        public double GetDetails()
        {
            return videoParameter_Details;
        }

        public void SetContrast(double val)
        {
            videoParameter_Contrast = val;
        }

        public void SetBrightness(double val)
        {
            videoParameter_Brightness = val;
        }

        public void SetDetails(double val)
        {
            videoParameter_Details = val;
        }

        public void SetFilterPreset(int val)
        {
            videoParameter_Filter = val;
        }

        public int GetFilterPreset()
        {
            return videoParameter_Filter;
        }

        public void SetCropType(int val)
        {
            videoParameter_CropType = val;
        }

        public int GetCropType()
        {
            return videoParameter_CropType;
        }

        public void SetCropStretch(bool val)
        {
            videoParameter_CropStretch = val;
        }

        public bool GetCropStretch()
        {
            return videoParameter_CropStretch;
        }

        public void SetCanvasRect(int top, int left)
        {
            videoParameter_CropRectTop = top;
            videoParameter_CropRectLeft = left;
        }

        public int GetCanvasRectTop()
        {
            return videoParameter_CropRectTop;
        }

        public int GetCanvasRectLeft()
        {
            return videoParameter_CropRectLeft;
        }

        public void SetMirror(bool val)
        {
            videoParameter_Mirror = val;
        }

        public bool GetMirror()
        {
            return videoParameter_Mirror;
        }
    }
}
