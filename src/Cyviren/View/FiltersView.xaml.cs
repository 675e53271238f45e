/*
 * Shows five filter preview thumbnails taken from ExclusiveFrameGrabber and a live camera feed
 * from a colour frame source whose group display name contains "Vibe". After a short delay, the
 * constructor hands off to GetVibeSourceFrames. That method fills the thumbnails, then opens a
 * MediaCapture and a frame reader. Each arriving frame is scaled to 480x270 through a PNG encoder,
 * decoded into a System.Drawing.Bitmap and shown in _icon. The handler also checks the static
 * ViveSettingsView.isSettingsWindowOpen flag and IsSelected. Once either is false, it stops frame
 * work and calls CleanUp, which disposes the reader and capture a single time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TELVAREN.BravaFen.Runner.View;
using Windows.Devices.Enumeration;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Capture.Frames;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;
using System.Windows.Media;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for FiltersView.xaml
    /// </summary>
    public partial class FiltersView : UserControl
    {

        /// <summary>
        /// Set to true just before the reader starts. CleanUp reads and clears it to decide whether
        /// the reader must be stopped before disposal.
        /// </summary>
        private bool asyncStarted = false;
        /// <summary>
        /// Once true, later frame events skip all frame work and only run the closing check at the
        /// end of the handler.
        /// </summary>
        private bool stopExec = false;

        /// <summary>
        /// A 480x270 Bgr32 bitmap, the same size the encoder scales frames to. It is put into _icon
        /// at startup, before any camera frame has arrived.
        /// </summary>
        private WriteableBitmap wbitmap = new WriteableBitmap(480, 270, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
        /// <summary>
        /// Holds the most recently decoded frame. The previous one is disposed before it is
        /// replaced.
        /// </summary>
        Bitmap liveFeedImage;

        /// <summary>
        /// Static, so it is shared by every instance. When false, the next frame event stops
        /// capture and cleans up.
        /// </summary>
        public static bool IsSelected = true;

        private MediaCaptureInitializationSettings Vibesettings;
        private MediaCapture mCapVibe;
        private MediaFrameReader mediaFrameReaderVibe;

        /// <summary>
        /// Has a single permit, so only one frame handler does frame work at a time. Every exit
        /// path taken after WaitAsync releases it.
        /// </summary>
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Stays 0 until CleanUp first runs. Interlocked.Exchange then sets it to 1 atomically.
        /// </summary>
        private int cleanUpStarted = 0;

        public FiltersView()
        {
            InitializeComponent();

            // The continuation runs on a thread-pool thread 200 ms after construction, so UI
            // elements are reached through Dispatcher.Invoke. The settings-window flag is left
            // true, which BitmapToImageSource and the click handlers need before they do anything.
            Task.Delay(200).ContinueWith(t =>
            {
                ViveSettingsView.isSettingsWindowOpen = false;
                Thread.Sleep(200);
                ViveSettingsView.isSettingsWindowOpen = true;
                Dispatcher.Invoke(() => { _icon.Source = wbitmap; });
                // Called without awaiting. Being async void, it runs on by itself and the caller
                // cannot observe when it finishes.
                GetVibeSourceFrames(this, null);
            });

        }




        /// <summary>
        /// Fills the thumbnails first, then finds the camera and starts the frame reader. If no
        /// source group exists, or none has a colour source named "Vibe", the method returns
        /// without starting capture and the loading visuals stay shown.
        /// </summary>
        private async void GetVibeSourceFrames(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Presets 0 to 4 map to Original, Grayscale, Vivid, VividWarm and Dramatic. The
                // selected one gets its H bitmap and the others get the plain bitmap. For example,
                // preset 2 gives Vivid bmpVividH and the other four their plain images, while a
                // value outside 0 to 4 leaves all five plain.
                int preset = ExclusiveFrameGrabber.Instance.GetFilterPreset();

                if (preset == 0)
                {
                    Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrigH);
                }
                else
                {
                    Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrig);
                }
                if (preset == 1)
                {
                    Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGrayH);
                }
                else
                {
                    Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGray);
                }
                if (preset == 2)
                {
                    Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVividH);
                }
                else
                {
                    Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVivid);
                }
                if (preset == 3)
                {
                    VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarmH);
                }
                else
                {
                    VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarm);
                }
                if (preset == 4)
                {
                    Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDramaH);
                }
                else
                {
                    Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDrama);
                }
            });
            
            var allGroups = await MediaFrameSourceGroup.FindAllAsync();
            if (allGroups.Count != 0)
            {
                // Pairs each source group with its first Color source info and drops groups that
                // have none.
                var eligibleGroups = allGroups.Select(g => new
                {
                    g,
                    sourceInfo = g.SourceInfos.FirstOrDefault((info) =>
                    {
                        return info.SourceKind == MediaFrameSourceKind.Color;
                    })
                }).Where(g => g.sourceInfo != null)
                .ToList();

                string deviceId = " ";
                // Every video capture device is checked, so when several names contain "Vibe", the
                // last one found supplies the device id.
                var devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);
                foreach (DeviceInformation device in devices)
                {
                    if (device.Name.Contains("Vibe"))
                    {
                        deviceId = device.Id;
                    }
                }

                MediaFrameSourceGroup VibeselectedGroup = null;
                MediaFrameSourceInfo VibeselectedSourceInfo = null;

                // Here too the last matching group wins. The group and the device id are matched
                // by name separately, not against each other.
                foreach (var item in eligibleGroups)
                {
                    if (item.g.DisplayName.Contains("Vibe"))
                    {
                        VibeselectedGroup = item.g;
                        VibeselectedSourceInfo = item.sourceInfo;
                    }
                }

                if (VibeselectedGroup != null)
                {
                    // SharedReadOnly opens the camera without taking exclusive control. The Cpu
                    // memory preference makes frames arrive with a SoftwareBitmap, which the frame
                    // handler relies on.
                    Vibesettings = new MediaCaptureInitializationSettings()
                    {
                        VideoDeviceId = deviceId,
                        SourceGroup = VibeselectedGroup,
                        SharingMode = MediaCaptureSharingMode.SharedReadOnly,
                        StreamingCaptureMode = StreamingCaptureMode.Video,
                        MemoryPreference = MediaCaptureMemoryPreference.Cpu,
                    };

                    mCapVibe = new MediaCapture();
                    await mCapVibe.InitializeAsync(Vibesettings);


                    //get color frame reader for vibe camera
                    if (mCapVibe.FrameSources.TryGetValue(VibeselectedSourceInfo.Id, out var vibeFrameSource))
                    {
                        // Asking for Argb32 makes the reader convert frames to that format before
                        // they reach the handler.
                        mediaFrameReaderVibe = await mCapVibe.CreateFrameReaderAsync(vibeFrameSource, MediaEncodingSubtypes.Argb32);
                        mediaFrameReaderVibe.FrameArrived += ColorFrameReader_FrameArrivedVibe;



                        asyncStarted = true;
                        await mediaFrameReaderVibe.StartAsync();
                    }
                }
            }
        }


        /// <summary>
        /// Raised by the frame reader for each new frame, not on the UI thread. It acquires the
        /// latest frame under the semaphore, re-encodes it, pushes it to the UI, then checks
        /// whether capture should stop.
        /// </summary>
        private async void ColorFrameReader_FrameArrivedVibe(MediaFrameReader sender, MediaFrameArrivedEventArgs args)
        {
            if (!stopExec)
            {

                // A frame event that arrives while another is being processed waits here for the
                // permit.
                await semaphoreSlim.WaitAsync();

                MediaFrameReference mediaframe;

                try
                {
                    // Returns null when no frame is available. Both the null case and an exception
                    // release the permit and return early, so the stop check at the end of the
                    // method is skipped for that event.
                    mediaframe = sender.TryAcquireLatestFrame();
                    if (mediaframe == null)
                    {
                        semaphoreSlim.Release();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    semaphoreSlim.Release();
                    return;
                }

                VideoMediaFrame videoframe = mediaframe?.VideoMediaFrame;
                SoftwareBitmap softwareBitmap = videoframe?.SoftwareBitmap;

                if (softwareBitmap != null)
                {

                    using (InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream())
                    {
                        // The PNG encoder's transform scales the frame to 480x270 inside the
                        // in-memory stream. System.Drawing then decodes that stream into a Bitmap.
                        Windows.Graphics.Imaging.BitmapEncoder encoder = await Windows.Graphics.Imaging.BitmapEncoder.CreateAsync(Windows.Graphics.Imaging.BitmapEncoder.PngEncoderId, stream);
                        encoder.BitmapTransform.ScaledHeight = 270;
                        encoder.BitmapTransform.ScaledWidth = 480;

                        encoder.SetSoftwareBitmap(softwareBitmap);
                        await encoder.FlushAsync();

                        if (liveFeedImage != null)
                        {
                            liveFeedImage.Dispose();
                            liveFeedImage = null;
                        }

                        liveFeedImage = new Bitmap(stream.AsStream());

                        // Invoke blocks this thread until the UI thread has shown the frame. The
                        // first shown frame collapses the loading image and canvas.
                        this.Dispatcher.Invoke(() =>
                        {



                            _icon.Source = BitmapToImageSource(liveFeedImage);
                            LoadingImage.Visibility = Visibility.Collapsed;
                            LoadingCanvas.Visibility = Visibility.Collapsed;





                        }
                                                                );

                    }

                    // Sleeping 16 ms while still holding the permit caps frame work at about one
                    // frame per 16 ms plus encoding time, roughly 60 frames a second at most.
                    Thread.Sleep(16);
                    // The frame is handed back to the reader once it is shown.
                    mediaframe.Dispose();
                    semaphoreSlim.Release();

                    this.Dispatcher.Invoke(() =>
                    {

                    });
                    softwareBitmap = null;

                }
                else { mediaframe.Dispose(); semaphoreSlim.Release(); return; }
            }

            // This check runs after every frame, including frames that skipped work because
            // stopExec was already set. CleanUp can therefore be called more than once, and only
            // its first call does the work.
            if (ViveSettingsView.isSettingsWindowOpen == false)
            {
                stopExec = true;
                CleanUp();
            }
            else
            {
                if (IsSelected)
                {
                }
                else
                {
                    stopExec = true;
                    CleanUp();
                }

            }
        }




        /// <summary>
        /// Returns null when the settings-window flag is false, which clears any Image.Source it is
        /// assigned to. Otherwise it writes the bitmap as BMP into memory and loads it with OnLoad
        /// caching. That caching makes EndInit read the whole stream, so the image keeps its pixels
        /// after the using block disposes the stream.
        /// </summary>
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                    memory.Position = 0;
                    BitmapImage bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();

                    return bitmapimage;
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores values outside 0 to 4 and calls made while the settings flag is false. It sets
        /// both the filter and the preset, so the thumbnail highlighting applied on the next load
        /// matches the chosen filter.
        /// </summary>
        private void FilterSelector(int val)
        {
            if (ViveSettingsView.isSettingsWindowOpen && val >= 0 && val <= 4)
            {
                ExclusiveFrameGrabber.Instance.SetFilter(val);
                ExclusiveFrameGrabber.Instance.SetFilterPreset(val);
            }
        }

        /// <summary>
        /// Each click handler selects its own preset, then reloads all five thumbnails, using the H
        /// bitmap only for the clicked one. This is the same mapping GetVibeSourceFrames applies
        /// from the stored preset.
        /// </summary>
        private void OriginalClicked(Object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                FilterSelector(0);
                Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrigH);
                Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGray);
                Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVivid);
                VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarm);
                Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDrama);
            }
        }
        private void GrayscaleClicked(Object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                FilterSelector(1);
                Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrig);
                Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGrayH);
                Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVivid);
                VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarm);
                Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDrama);
            }
        }

        private void VividClicked(Object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                FilterSelector(2);
                Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrig);
                Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGray);
                Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVividH);
                VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarm);
                Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDrama);
            }
        }

        private void VividWarmClicked(Object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                FilterSelector(3);
                Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrig);
                Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGray);
                Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVivid);
                VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarmH);
                Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDrama);
            }
        }

        private void DramaticClicked(Object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                FilterSelector(4);
                Original.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpOrig);
                Grayscale.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpGray);
                Vivid.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVivid);
                VividWarm.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpVWarm);
                Dramatic.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.bmpDramaH);
            }
        }



        /// <summary>
        /// Shows a hand cursor while the pointer is over a clickable thumbnail. ClickLeave puts the
        /// arrow back.
        /// </summary>
        private void  ClickHover(Object sender, EventArgs e)
        {
            
            this.Cursor = Cursors.Hand;

        }

        private void  ClickLeave(Object sender, EventArgs e)
        {

            this.Cursor = Cursors.Arrow;


        }





        /// <summary>
        /// This is async void, so callers return at the first await. Disposal finishes later on its
        /// own. Only the first call goes on; a later one would dispose the reader and capture while
        /// the first call's stop is still pending.
        /// </summary>
        private async void CleanUp()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and goes on.
            if (Interlocked.Exchange(ref cleanUpStarted, 1) == 1)
            {
                return;
            }
            // The reader is stopped only if StartAsync was reached. Thread.Sleep then blocks
            // whichever thread the continuation after StopAsync runs on, for 2.5 s before
            // disposal.
            if (asyncStarted)
            {
                asyncStarted = false;
                await mediaFrameReaderVibe.StopAsync();
                Thread.Sleep(2500);

            }


            // The reader is disposed before the MediaCapture it was created from. Both fields are
            // set to null afterwards.
            if (mediaFrameReaderVibe != null)
            {
                mediaFrameReaderVibe.Dispose();
                mediaFrameReaderVibe = null;
            }

            if (mCapVibe != null)
            {
                mCapVibe.Dispose();
                mCapVibe = null;
            }
        }


    }

}
