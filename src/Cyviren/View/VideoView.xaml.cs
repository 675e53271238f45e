/*
 * Shows a live preview of a capture device inside a settings panel and passes crop, filter, mirror
 * and image-adjustment choices to ExclusiveFrameGrabber.Instance. Shortly after construction,
 * stored settings are loaded into the controls. A shared, read-only MediaCapture is then opened on
 * the last color frame source group whose display name contains a fixed text. Arriving frames are
 * scaled to 480x270, decoded to a Bitmap and shown in _icon on the UI thread. That 480x270 preview
 * is also the coordinate space of the manual-crop box, whose position is scaled by four into a
 * 1920x1080 crop origin. Nearly every handler is gated by the static
 * ViveSettingsView.isSettingsWindowOpen flag; once it or IsSelected reads false, the next frame
 * stops processing and CleanUp disposes the reader and capture.
 */
using TELVAREN.BravaFen.Runner.View;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Windows.Devices.Enumeration;
using Windows.Media.Capture;
using Windows.Media.Capture.Frames;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;
using Bitmap = System.Drawing.Bitmap;
using BitmapEncoder = Windows.Graphics.Imaging.BitmapEncoder;
using MediaFrameReader = Windows.Media.Capture.Frames.MediaFrameReader;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    ///     Interaction logic for VideoView.xaml
    /// </summary>
    public partial class VideoView
    {
        /// <summary>
        /// Static and checked after every call of ColorFrameReader_FrameArrivedVibe; once it reads
        /// false, frame processing stops and CleanUp releases the capture.
        /// </summary>
        public static bool IsSelected = true;
        public int scaleFactorX, scaleFactorY;
        public bool setScale;
        /// <summary>
        /// drag is true between mouse-down and mouse-up on the crop box. asyncStarted is raised
        /// just before the frame reader starts and tells CleanUp that the reader has to be stopped
        /// before disposal.
        /// </summary>
        private bool drag = false, asyncStarted = false;
        /// <summary>
        /// startPt is the pointer position at mouse-down and lastLoc the box's top-left at that
        /// moment, both in PreviewCanvas coordinates; their difference is the grab offset kept
        /// while dragging.
        /// </summary>
        private Point startPt, lastLoc;
        private double CanvasLeft, CanvasTop;
        private bool dontMirror = false, switchCrop = false;
        /// <summary>
        /// stopExec, once set by the frame handler, makes later frames skip decoding and is never
        /// cleared in this class. MCrop is true only while manual crop is chosen, and it gates both
        /// stretch handlers.
        /// </summary>
        private bool stopExec = false, MCrop = false;

        /// <summary>
        /// Last decoded preview frame; the frame handler disposes it before storing the next one.
        /// </summary>
        private Bitmap liveFeedImage;
        private bool updateFrame = true;

        private MediaFrameReader mediaFrameReaderVibe;

        /// <summary>
        /// Built, opened and started by GetVibeSourceFrames; the reader and then the capture are
        /// disposed by CleanUp.
        /// </summary>
        private MediaCaptureInitializationSettings Vibesettings;
        private MediaCapture mCapVibe;

// for manual crop
        private BrushConverter converter;
        private Brush brush;
        private Rectangle rect;

        /// <summary>
        /// Stored box position loaded in ManualCropR; both stay -1 until then.
        /// </summary>
        private int top = -1, left = -1;

        /// <summary>
        /// Box position in preview pixels, truncated to int on mouse-up, that ManualCrop calls
        /// scale to the full-HD frame.
        /// </summary>
        private int X, Y;

        /// <summary>
        /// The crop origin is mapped into the 1920x1080 space, while the crop size passed to
        /// ManualCrop is always the HD pair, height first.
        /// </summary>
        public int FHD_width = 1920, FHD_height = 1080;
        public int HD_width = 1280, HD_height = 720;

        /// <summary>
        /// A single permit, so frame handlers, which await while encoding, work on one frame at a
        /// time; each early return releases it as well.
        /// </summary>
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// 0 until CleanUp first runs, then 1; it is swapped atomically with Interlocked.Exchange.
        /// </summary>
        private int cleanUpStarted = 0;

        private WriteableBitmap wbitmap = new WriteableBitmap(480, 270, 96.0, 96.0, System.Windows.Media.PixelFormats.Bgr32, null);


        public VideoView()
        {
            InitializeComponent();
            // This runs on a thread-pool thread after 200 ms. For 200 more ms the settings flag
            // reads false, so handlers guarded by it do nothing and BitmapToImageSource returns
            // null. The flag is then set back to true before GetVibeSourceFrames, which uses
            // Dispatcher.Invoke for the controls, loads the settings and opens the device.
            Task.Delay(200).ContinueWith(t =>
            {
                ViveSettingsView.isSettingsWindowOpen = false;
                Thread.Sleep(200);
                ViveSettingsView.isSettingsWindowOpen = true;
                GetVibeSourceFrames(this, null);
            });
        }

        /// <summary>
        /// Each pass blocks on Dispatcher.Invoke until the UI thread has shown one frame from
        /// GetWebcamFrame; the loop runs at least once and repeats while updateFrame is true.
        /// </summary>
        private void UIFrameUpdater(object sender, DoWorkEventArgs e)
        {
            do
            {
                Dispatcher.Invoke(() =>
                {
                    _icon.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.GetWebcamFrame());
                    LoadingImage.Visibility = Visibility.Collapsed;
                    LoadingCanvas.Visibility = Visibility.Collapsed;
                });
            } while (updateFrame);
        }

        /// <summary>
        ///     GetSources will get the available sources of video (whether devices or applications over the network)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void GetVibeSourceFrames(object sender, RoutedEventArgs e)
        {
            // Restores the controls from stored values on the UI thread. A stored -1 for
            // brightness, contrast or details is read as unset and replaced by 15, 1 and 20. Crop
            // type 0 selects no crop, 2 selects manual crop with its stretch choice, and any other
            // value selects dynamic crop.
            Dispatcher.Invoke(() =>
                {
                    var type = ExclusiveFrameGrabber.Instance.GetCropType();
                    if (type == 0)
                    {
                        RadioButtonNoCrop.IsChecked = true;

                    }
                    else if (type == 2)
                    {
                        RadioButtonMCrop.IsChecked = true;
                        if (ExclusiveFrameGrabber.Instance.GetCropStretch() == false)
                        {
                            CBOX_Org.IsChecked = true;

                        }
                        else
                        {
                            CBOX_Stretch.IsChecked = true;
                        }
                    }
                    else
                    {
                        RadioButtonDCrop.IsChecked = true;
                    }

                    if (ExclusiveFrameGrabber.Instance.GetBrightness() != -1)
                    {
                        BrightnessSlider.Value = ExclusiveFrameGrabber.Instance.GetBrightness();

                    }
                    else
                    {
                        BrightnessSlider.Value = 15;

                    }

                    if (ExclusiveFrameGrabber.Instance.GetContrast() != -1)
                    {
                        ContrastSlider.Value = ExclusiveFrameGrabber.Instance.GetContrast();

                    }
                    else
                    {
                        ContrastSlider.Value = 1;

                    }

                    if (ExclusiveFrameGrabber.Instance.GetDetails() != -1)
                    {
                        DetailsSlider.Value = ExclusiveFrameGrabber.Instance.GetDetails();

                    }
                    else
                    {
                        DetailsSlider.Value = 20;

                    }

                    // Both flags are raised before the stored mirror state is applied. switchCrop
                    // makes the first ManualCropR call skip its extra TurnOffCrop when the stored
                    // crop type is manual. dontMirror keeps MirrorFrame from moving the restored
                    // box and applying the stored mirror again while the box is ticked here.
                    dontMirror = true;
                    switchCrop = true;
                    Mirror.IsChecked = ExclusiveFrameGrabber.Instance.GetMirror();
                    dontMirror = false;
                    // The restore icon goes through the same BMP conversion that frames use.
                    RestoreICON.Source = BitmapToImageSource(ExclusiveFrameGrabber.Instance.restoreIcon);
                });

            // retrieve groups
            var allGroups = await MediaFrameSourceGroup.FindAllAsync();
            // With no frame source groups nothing is opened, and the loading image stays visible
            // because only the frame handler collapses it.
            if (allGroups.Count == 0)
            {
                return;
            }

            // keep the groups that offer a color source
            var eligibleGroups = allGroups.Select(g => new
                {
                    Group = g,
                    SourceInfo = g.SourceInfos.FirstOrDefault(i =>
                          i.SourceKind == MediaFrameSourceKind.Color)
                })
                .Where(g => g.SourceInfo != null)
                .ToList();

            // The device id comes from the last video capture device whose name contains the
            // filter text; later matches overwrite earlier ones.
            var devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);
            var deviceId = " ";
            foreach (var device in devices)
            {
                if (device.Name.Contains("Vibe"))
                {
                    deviceId = device.Id;
                }
            }

            MediaFrameSourceGroup sourceGroup = null;
            MediaFrameSourceInfo sourceInfo = null;
            // The last color-capable group whose display name contains the same text wins.
            // sourceGroup and sourceInfo come from the same pair, so the id looked up after
            // initialization belongs to that group.
            foreach (var sourceGroupInfoPair in eligibleGroups)
            {

                if (sourceGroupInfoPair.Group.DisplayName.Contains("Vibe"))
                {
                    sourceGroup = sourceGroupInfoPair.Group;
                    sourceInfo = sourceGroupInfoPair.SourceInfo;
                }
            }

            // Without a matching group no capture is created and no frames arrive.
            if (sourceGroup != null)
            {
                Vibesettings = new MediaCaptureInitializationSettings();
                Vibesettings.VideoDeviceId =
                   deviceId;
                Vibesettings.SourceGroup = sourceGroup;
                // SharedReadOnly opens the device without taking exclusive control. The Cpu memory
                // preference asks for frames in system memory, so that
                // VideoMediaFrame.SoftwareBitmap is filled for the frame handler.
                Vibesettings.SharingMode = MediaCaptureSharingMode.SharedReadOnly;
                Vibesettings.StreamingCaptureMode = StreamingCaptureMode.Video;
                Vibesettings.MemoryPreference = MediaCaptureMemoryPreference.Cpu;

                mCapVibe = new MediaCapture();

                await mCapVibe.InitializeAsync(Vibesettings);

                // If the chosen source id is missing from the initialized capture, no reader is
                // made, but mCapVibe still exists and is disposed later by CleanUp.
                if (mCapVibe.FrameSources.TryGetValue(sourceInfo.Id,
                    out var frameSourceVibe))
                {
                    mediaFrameReaderVibe =
                        await mCapVibe.CreateFrameReaderAsync(frameSourceVibe, MediaEncodingSubtypes.Argb32);
                    mediaFrameReaderVibe.FrameArrived += ColorFrameReader_FrameArrivedVibe;
                    // Raised before StartAsync so that CleanUp, which checks it, stops the reader
                    // before disposing it.
                    asyncStarted = true;
                    await mediaFrameReaderVibe.StartAsync();
                }
            }
        }

        /// <summary>
        /// Runs for each frame the reader reports. It takes the newest frame, encodes it as a PNG
        /// scaled to 480x270, decodes that into liveFeedImage and shows it on the UI thread. After
        /// that, on every call, it checks whether the settings window is closed or the view
        /// deselected, and if so sets stopExec and calls CleanUp.
        /// </summary>
        private async void ColorFrameReader_FrameArrivedVibe(
            MediaFrameReader sender,
            MediaFrameArrivedEventArgs args)
        {
            if (!stopExec)
            {
                // The semaphore is awaited only while stopExec is false, so no frame work starts
                // once cleanup has been requested.
                await semaphoreSlim.WaitAsync();
                MediaFrameReference mediaFrameReferenceVibe;
                try
                {
                    // TryAcquireLatestFrame returns null when no new frame is ready; an exception
                    // is handled the same way, by skipping the frame.
                    mediaFrameReferenceVibe = sender.TryAcquireLatestFrame();
                }
                catch (Exception)
                {
                    semaphoreSlim.Release();
                    return;
                }

                if (mediaFrameReferenceVibe == null)
                {
                    semaphoreSlim.Release();
                    return;
                }

                var videoMediaFrameVibe = mediaFrameReferenceVibe?.VideoMediaFrame;
                var softwareBitmapVibe = videoMediaFrameVibe?.SoftwareBitmap;

                // A frame without a SoftwareBitmap is skipped, but its reference is still
                // disposed.
                if (softwareBitmapVibe == null)
                {
                    mediaFrameReferenceVibe.Dispose();
                    semaphoreSlim.Release();
                    return;
                }

                using (var ms = new InMemoryRandomAccessStream())
                {
                    // The scale transform brings the frame down to the 480x270 size that the
                    // preview and the crop-box coordinates are based on; encoding to PNG in memory
                    // lets System.Drawing read it back as a Bitmap.
                    var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, ms);
                    encoder.BitmapTransform.ScaledHeight = 270;
                    encoder.BitmapTransform.ScaledWidth = 480;
                    encoder.SetSoftwareBitmap(softwareBitmapVibe);
                    await encoder.FlushAsync();

                    // dispose prior frame before exchanging with new frame
                    if (liveFeedImage != null)
                    {
                        liveFeedImage.Dispose();
                        liveFeedImage = null;
                    }

                    liveFeedImage = new Bitmap(ms.AsStream());
                    // Dispatcher.Invoke blocks this thread until the UI thread has converted and
                    // shown the new frame.
                    Dispatcher.Invoke(() =>
                    {
                        _icon.Source = BitmapToImageSource(liveFeedImage);
                        LoadingImage.Visibility = Visibility.Collapsed;
                        LoadingCanvas.Visibility = Visibility.Collapsed;
                    });

                }
                // The frame is handed back to the reader once it is shown.
                mediaFrameReferenceVibe.Dispose();
                semaphoreSlim.Release();
                softwareBitmapVibe = null;

            }

            // Reached on every call, even after stopExec is set, so later frames keep calling
            // CleanUp as well.
            if (!ViveSettingsView.isSettingsWindowOpen || !IsSelected)
            {
                stopExec = true;
                Thread.Sleep(250);
                CleanUp();
            }


        }

        /// <summary>
        /// Round-trips the bitmap through a BMP in a MemoryStream. BitmapCacheOption.OnLoad makes
        /// EndInit read all the pixels, so the image no longer needs the stream that the using
        /// block closes. It returns null while the settings flag is false, which leaves _icon
        /// without a source.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                using (var memory = new MemoryStream())
                {
                    bitmap.Save(memory, ImageFormat.Bmp);
                    memory.Position = 0;
                    var bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();
                    return bitmapimage;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Maps the chosen item's text to a filter index: Original 0, Grayscale 1, Vivid 2, Vivid
        /// Warm 3, Dramatic 4. For Vivid Warm, SetFilter(3) and SetFilterPreset(3) are called. Text
        /// that matches none of these calls no SetFilter, but preset 0 is still stored.
        /// </summary>
        private void FilterSelectionChange(object sender, RoutedEventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                var selectedComboBoxItem = (ComboBoxItem)((ComboBox)sender).SelectedItem;
                var filterSelection = selectedComboBoxItem.Content.ToString();
                var filterPreset = 0;
                if (filterSelection == "Original")
                {
                    ExclusiveFrameGrabber.Instance.SetFilter(0);
                    filterPreset = 0;
                }
                else if (filterSelection == "Grayscale")
                {
                    ExclusiveFrameGrabber.Instance.SetFilter(1);
                    filterPreset = 1;
                }
                else if (filterSelection == "Vivid")
                {
                    ExclusiveFrameGrabber.Instance.SetFilter(2);
                    filterPreset = 2;
                }
                else if (filterSelection == "Vivid Warm")
                {
                    ExclusiveFrameGrabber.Instance.SetFilter(3);
                    filterPreset = 3;
                }
                else if (filterSelection == "Dramatic")
                {
                    ExclusiveFrameGrabber.Instance.SetFilter(4);
                    filterPreset = 4;
                }
                ExclusiveFrameGrabber.Instance.SetFilterPreset(filterPreset);
            }

        }

        /// <summary>
        /// Applies an index directly to both filter and preset; values outside 0 to 4, such as 5 or
        /// -1, change nothing.
        /// </summary>
        private void FilterSelector(int val)
        {
            if (ViveSettingsView.isSettingsWindowOpen && val >= 0 && val <= 4)
            {
                ExclusiveFrameGrabber.Instance.SetFilter(val);
                ExclusiveFrameGrabber.Instance.SetFilterPreset(val);
            }
        }

        public Object Visiblity { get; private set; }

        /// <summary>
        /// Selects no crop. Crop type 0 is stored, both aspect boxes are unchecked and disabled,
        /// and MCrop is cleared so that the stretch handlers ignore later clicks. Setting rect to
        /// null keeps MirrorFrame from moving a box and SetStretchOriginalRatio from adding one
        /// back.
        /// </summary>
        private void TurnOffCrop(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                MCrop = false;
                CBOX_Org.IsChecked = false;
                CBOX_Stretch.IsChecked = false;
                CBOX_Stretch.IsEnabled = false;
                CBOX_Org.IsEnabled = false;

                converter = new BrushConverter();
                // The same brush value marks the aspect boxes as disabled in DynamicCropR, while
                // ManualCropR sets its own brush when enabling them.
                brush = (Brush)converter.ConvertFromString("#B2B2B2");
                CBOX_Org.Foreground = brush;
                CBOX_Stretch.Foreground = brush;

                ExclusiveFrameGrabber.Instance.SetCropType(0);

                rect = null;

                for (var i = 0; i < PreviewCanvas.Children.Count; ++i)
                {
                    PreviewCanvas.Children.RemoveAt(i);
                }

                ExclusiveFrameGrabber.Instance.TurnOffCrop();

            }
        }

        /// <summary>
        /// Selects manual crop. It restores the aspect boxes from the stored stretch flag, reads
        /// the stored box position and stores crop type 2. It then sends the crop to the grabber
        /// and builds a new 320x180 box at that position. The box is a quarter of the 1280x720 crop
        /// in each direction, which matches the x4 preview scale.
        /// </summary>
        private void ManualCropR(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                if (switchCrop == true)
                {
                    switchCrop = false;
                }
                else
                {
                    ExclusiveFrameGrabber.Instance.TurnOffCrop();
                }


                MCrop = true;
                CBOX_Stretch.IsEnabled = true;

                CBOX_Org.IsEnabled = true;
                CBOX_Org.IsChecked = !ExclusiveFrameGrabber.Instance.GetCropStretch();
                CBOX_Stretch.IsChecked = ExclusiveFrameGrabber.Instance.GetCropStretch();

                converter = new BrushConverter();
                brush = (Brush)converter.ConvertFromString("#000000");
                CBOX_Org.Foreground = brush;
                CBOX_Stretch.Foreground = brush;

                top = ExclusiveFrameGrabber.Instance.GetCanvasRectTop();
                left = ExclusiveFrameGrabber.Instance.GetCanvasRectLeft();

                ExclusiveFrameGrabber.Instance.SetCropType(2);

                X = left;
                Y = top;

                // Called on every pass, including when switchCrop skipped the earlier call, so the
                // crop is reset before the new stretch and crop values are sent.
                ExclusiveFrameGrabber.Instance.TurnOffCrop();

                ExclusiveFrameGrabber.Instance.SetStretch(CBOX_Stretch.IsChecked == true);
                ExclusiveFrameGrabber.Instance.SetDynamicCrop(false);
                // Preview coordinates are scaled from 480x270 to 1920x1080 (x4). For example, a
                // box left at 40 and top at 30 gives a crop origin of 160,120. The crop size is
                // HD, as on mouse-up.
                ExclusiveFrameGrabber.Instance.ManualCrop(X * FHD_width / 480, Y * FHD_height / 270, HD_height, HD_width);

                rect = new Rectangle
                {
                    Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black),
                    Fill = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                    Width = 320,
                    Height = 180,
                    StrokeThickness = 2.0
                };
                Canvas.SetLeft(rect, left);
                Canvas.SetTop(rect, top);
                // The box's shown position, which a click without a drag saves and a mirror flips.
                CanvasLeft = left;
                CanvasTop = top;
                // Each new box gets its own drag handlers every time this method runs.
                rect.MouseLeftButtonDown += Rect_MouseDown;
                rect.MouseMove += Rect_MouseMove;
                rect.MouseUp += Rect_MouseUp;

                // The box is only drawn with Original checked; with Stretch the crop is still
                // sent, but no box appears.
                if (CBOX_Org.IsChecked == true && PreviewCanvas.Children.Count == 0)
                {
                    PreviewCanvas.Children.Add(rect);
                }
            }
        }

        /// <summary>
        /// Selects dynamic crop. Crop type 1 is stored, the aspect boxes are cleared and disabled,
        /// and MCrop and rect are dropped as in TurnOffCrop. Stretch and dynamic crop are then both
        /// turned on in the grabber.
        /// </summary>
        private void DynamicCropR(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                MCrop = false;
                ExclusiveFrameGrabber.Instance.TurnOffCrop();


                CBOX_Org.IsChecked = false;
                CBOX_Stretch.IsChecked = false;
                CBOX_Stretch.IsEnabled = false;

                CBOX_Org.IsEnabled = false;

                converter = new BrushConverter();
                brush = (Brush)converter.ConvertFromString("#B2B2B2");
                CBOX_Org.Foreground = brush;
                CBOX_Stretch.Foreground = brush;

                ExclusiveFrameGrabber.Instance.SetCropType(1);

                rect = null;

                for (var i = 0; i < PreviewCanvas.Children.Count; ++i)
                {
                    PreviewCanvas.Children.RemoveAt(i);
                }

                ExclusiveFrameGrabber.Instance.TurnOffCrop();


                ExclusiveFrameGrabber.Instance.SetStretch(true);
                ExclusiveFrameGrabber.Instance.SetDynamicCrop(true);
            }
        }

        /// <summary>
        /// Acts only during manual crop. It stores stretch as the crop aspect and sets the grabber
        /// to stretch. The two boxes act as a pair: Original is unchecked if it was checked, and
        /// otherwise Stretch is checked. The crop box is taken off the canvas, since it is only
        /// drawn in Original mode.
        /// </summary>
        private void SetStretch(object sender, EventArgs e)
        {

            if (ViveSettingsView.isSettingsWindowOpen && MCrop)
            {
                ExclusiveFrameGrabber.Instance.SetCropStretch(true);

                if (CBOX_Org.IsChecked == true)
                {

                    CBOX_Org.IsChecked = false;
                }

                else
                {
                    CBOX_Stretch.IsChecked = true;
                }

                for (var i = 0; i < PreviewCanvas.Children.Count; ++i)
                {
                    PreviewCanvas.Children.RemoveAt(i);
                }

                ExclusiveFrameGrabber.Instance.SetStretch(true);
            }
        }

        /// <summary>
        /// The reverse of SetStretch: it stores the original aspect and sets the grabber not to
        /// stretch. The existing box is put back at 320x180 only when one exists, the canvas is
        /// empty and manual or dynamic crop is selected; its left and top are left as they were.
        /// </summary>
        private void SetStretchOriginalRatio(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen && MCrop)
            {
                ExclusiveFrameGrabber.Instance.SetCropStretch(false);

                if (CBOX_Stretch.IsChecked == true)
                {

                    CBOX_Stretch.IsChecked = false;
                }

                else
                {
                    CBOX_Org.IsChecked = true;
                }

                if (rect != null && PreviewCanvas.Children.Count == 0)
                {
                    if (RadioButtonMCrop.IsChecked == true ||
                        RadioButtonDCrop.IsChecked == true)
                    {
                        PreviewCanvas.Children.Add(rect);
                        rect.Width = 320;
                        rect.Height = 180;
                    }
                }

                ExclusiveFrameGrabber.Instance.SetStretch(false);
            }
        }

        /// <summary>
        /// Ignored while dontMirror is set. Otherwise it stores the mirror choice, flips the crop
        /// box horizontally and applies the mirror through the grabber.
        /// </summary>
        private void MirrorFrame(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen && !dontMirror)
            {
                ExclusiveFrameGrabber.Instance.SetMirror(Mirror.IsChecked == true);

                // adjust stroke box position based on mirror or not
                if (rect != null)
                {
                    // The box position is mirrored across the 480-wide preview. For a 320-wide box
                    // at left 40, the new left is 480 - 40 - 320 = 120. CanvasLeft holds where the
                    // box was placed or last dragged.
                    CanvasLeft = 480 - CanvasLeft - rect.Width;
                    rect.SetValue(Canvas.LeftProperty, CanvasLeft);
                }

                Console.WriteLine("MIRROR" + (Mirror.IsChecked == true));
                ExclusiveFrameGrabber.Instance.MirrorFrame(Mirror.IsChecked == true);
            }

        }

        /// <summary>
        /// Starts a drag. Capturing the mouse on the box keeps move and up events coming to it even
        /// when the pointer leaves the box or the canvas.
        /// </summary>
        private void Rect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                drag = true;
                Cursor = Cursors.Hand;
                startPt = e.GetPosition(PreviewCanvas);
                lastLoc = new Point(Canvas.GetLeft(rect), Canvas.GetTop(rect));
                Mouse.Capture((UIElement)sender);
            }
        }

        private void Rect_MouseMove(object sender, MouseEventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                try
                {
                    if (drag)
                    {
                        // endX and endY reduce to the current pointer position, and diff is where
                        // inside the box the drag started. For example, with the box at left 40
                        // and a press at x 100, diff.X is 60. With the pointer at 250 the new left
                        // is 190, which on a 480-wide canvas the clamp lowers to 480 - 320 = 160.
                        var endX = startPt.X + (e.GetPosition(PreviewCanvas).X - startPt.X);
                        var endY = startPt.Y + (e.GetPosition(PreviewCanvas).Y - startPt.Y);

                        var diff = new Point(startPt.X - lastLoc.X, startPt.Y - lastLoc.Y);

                        // top and left adjusted by click start delta
                        CanvasTop = endY - diff.Y;
                        CanvasLeft = endX - diff.X;


                        // bounds check on scaled dimensions
                        if (CanvasTop + rect.ActualHeight >
                            PreviewCanvas.ActualHeight)
                        {
                            CanvasTop = PreviewCanvas.ActualHeight -
                                        rect.ActualHeight;
                        }
                        if (CanvasLeft + rect.ActualWidth >
                            PreviewCanvas.ActualWidth)
                        {
                            CanvasLeft =
                                PreviewCanvas.ActualWidth -
                                rect.ActualWidth;
                        }

                        // less than zero adjustment
                        if (CanvasTop < 0)
                        {
                            CanvasTop = 0;
                        }

                        if (CanvasLeft < 0)
                        {
                            CanvasLeft = 0;
                        }

                        // The right and bottom limits are applied first and the zero limit last,
                        // so a box larger than the canvas ends up at 0. ActualWidth and
                        // ActualHeight are the rendered sizes.
                        Canvas.SetLeft(rect, CanvasLeft);
                        Canvas.SetTop(rect, CanvasTop);
                    }
                }
                catch (Exception error)
                {
                    // Any failure while dragging is shown in a message box instead of leaving the
                    // handler.
                    MessageBox.Show(error.Message);
                }
            }
        }

        /// <summary>
        /// Ends a drag and commits the box. A box at left 160 and top 45 gives a crop origin of
        /// 640,180; with the 1280x720 crop size its far corner is at 1920,900, inside the 1920x1080
        /// frame. SetCanvasRect is passed top first, then left.
        /// </summary>
        private void Rect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                drag = false;
                Cursor = Cursors.Arrow;
                Mouse.Capture(null);
                // The casts truncate, so 160.7 becomes 160.
                X = (int)CanvasLeft;
                Y = (int)CanvasTop;
                ExclusiveFrameGrabber.Instance.ManualCrop(X * FHD_width / 480, Y * FHD_height / 270, HD_height, HD_width);
                ExclusiveFrameGrabber.Instance.SetCanvasRect(Y, X);
            }
        }

        /// <summary>
        /// Applies the slider value truncated to int, so 15.8 applies 15, but stores the unrounded
        /// value with SetBrightness, which GetVibeSourceFrames later reads back into the slider.
        /// </summary>
        private void BrightnessValue(object sender,
            RoutedPropertyChangedEventArgs<double> e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                var brightnessVal = BrightnessSlider.Value;
                ExclusiveFrameGrabber.Instance.Brightness((int)brightnessVal);
                ExclusiveFrameGrabber.Instance.SetBrightness(brightnessVal);
            }
        }


        /// <summary>
        /// Values below 1 are applied as 1 and others are truncated, so 0.4 applies 1 and 7.9
        /// applies 7; the raw slider value is what gets stored.
        /// </summary>
        private void DetailsValue(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                var detailsVal = DetailsSlider.Value;
                ExclusiveFrameGrabber.Instance.Details(detailsVal >= 1 ? (int)detailsVal : 1);
                ExclusiveFrameGrabber.Instance.SetDetails(detailsVal);
            }
        }

        /// <summary>
        /// Contrast is applied as a double with a floor of 1, so 0.95 applies 1; the raw value is
        /// stored.
        /// </summary>
        private void ContrastValue(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                var contrastVal = ContrastSlider.Value;
                ExclusiveFrameGrabber.Instance.Contrast(contrastVal >= 1 ? contrastVal : 1);
                ExclusiveFrameGrabber.Instance.SetContrast(contrastVal);
            }
        }

        private void EnableHD(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets to dynamic crop, the original filter, brightness 15, contrast 1, details 0 and no
        /// mirror. Details(0) is passed directly, outside the floor of 1 that DetailsValue applies.
        /// The crop and mirror values are stored through SetCropType and SetMirror; this method
        /// itself calls no SetBrightness, SetContrast or SetDetails.
        /// </summary>
        private void Defaults(object sender, EventArgs e)
        {
            if (ViveSettingsView.isSettingsWindowOpen)
            {
                RadioButtonDCrop.IsChecked = true;

                ExclusiveFrameGrabber.Instance.SetCropType(1);

                ExclusiveFrameGrabber.Instance.SetFilterPreset(0);
                ExclusiveFrameGrabber.Instance.SetFilter(0); /// 0 is org

                BrightnessSlider.Value = 15;
                ContrastSlider.Value = 1; // 1 is org. min is 0.9 (minus already made)
                DetailsSlider.Value = 0;

                ExclusiveFrameGrabber.Instance.Brightness(15);
                ExclusiveFrameGrabber.Instance.Contrast(1);
                ExclusiveFrameGrabber.Instance.Details(0);

                Mirror.IsChecked = false;
                ExclusiveFrameGrabber.Instance.SetMirror(false);
            }
        }



        private void ClickHover(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void ClickLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Hover styling for the restore button, a hand cursor and a highlight brush, which
        /// ClickLeaveRestoreButton undoes.
        /// </summary>
        private void ClickHoverRestoreButton(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
            converter = new BrushConverter();

            brush = (Brush)converter.ConvertFromString("#335AFB");
            DefaultsButton.Foreground = brush;
        }

        private void ClickLeaveRestoreButton(object sender, EventArgs e)
        {
            Cursor = Cursors.Arrow;
            converter = new BrushConverter();

            brush = (Brush)converter.ConvertFromString("#000000");
            DefaultsButton.Foreground = brush;
        }

        private async void CleanUp()
        {
            // Frame handlers on several threads may call this; only the first call goes on, so
            // nothing is disposed while its stop is pending and the reader is stopped once. The
            // 2500 ms sleep blocks the calling thread before the reader and capture are disposed.
            if (Interlocked.Exchange(ref cleanUpStarted, 1) == 1)
            {
                return;
            }
            // asyncStarted is cleared first. If the reader was never started, StopAsync is skipped
            // and only disposal runs.
            if (asyncStarted)
            {
                asyncStarted = false;
                await mediaFrameReaderVibe.StopAsync();
                Thread.Sleep(2500);
            }

            // The reader is disposed before the capture it was created from, and each field is set
            // to null after disposal.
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
