/*
 * Finds a camera whose DirectShow device path contains one of two CamHelper path fragments and
 * opens it through CameraDescriptor. It then fills an observable collection with the camera's
 * supported properties that the settings allow-list permits. Slider changes, save-all and
 * reset-all write values back through each CameraProperty's Save. Reading CaptureDeviceName also
 * sets cameraPath, and the constructor depends on that side effect. With no matching device, the
 * camera is null and the collection stays empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using TELVAREN.BravaFen.Runner.CameraControlLib;
using TELVAREN.BravaFen.Runner.CameraController;
using TELVAREN.BravaFen.Runner.Utils;
using DirectShowLib;
using log4net;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class CameraSettingsViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CameraSettingsViewModel));

        private bool noContents;

        private ObservableCollection<CameraProperty> cameraPropertiesCollection;

        public Settings camSettings { get; private set; }

        public CameraInterface Camera { get; private set; }

        private string cameraPath = string.Empty;

        public bool NoContents
        {
            get { return this.noContents; }
            set
            {
                this.noContents = value;
                this.OnPropertyChanged("NoContents");
            }
        }

        public ObservableCollection<CameraProperty> CameraPropertiesCollection
        {
            get { return cameraPropertiesCollection; }
            set
            {
                cameraPropertiesCollection = value;
                this.OnPropertyChanged("CameraPropertiesCollection");
            }
        }


        public CameraSettingsViewModel()
        {
            this.NoContents = false;
            this.CameraPropertiesCollection = new ObservableCollection<CameraProperty>();
            camSettings = new Settings();

            // Arguments are evaluated left to right, so CaptureDeviceName runs and updates
            // cameraPath before cameraPath itself is read for the second argument.
            CameraDescriptor cameraDescriptor = CameraDescriptor.Find(CaptureDeviceName, cameraPath);
            // When Find returns null, Create is not called and SetCamera receives null.
            SetCamera(cameraDescriptor?.Create());
        }

        /// <summary>
        /// The first enumerated device whose path contains either fragment wins, and fragment one
        /// is tested before fragment two for each device. With no match, the name is empty and
        /// cameraPath keeps its old value.
        /// </summary>
        public string CaptureDeviceName
        {
            get
            {
                string cameraName = "";
                DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                if (devices.Length > 0) // In case there are no devices
                {
                    foreach (var device in devices)
                    {
                        if (device.DevicePath.Contains(CamHelper.CBMS_CAMERA_DEVICE1_PATH))
                        {
                            cameraName = device.Name;
                            cameraPath = CamHelper.CBMS_CAMERA_DEVICE1_PATH;
                            break;
                        }
                        else if (device.DevicePath.Contains(CamHelper.CBMS_CAMERA_DEVICE2_PATH))
                        {
                            cameraName = device.Name;
                            cameraPath = CamHelper.CBMS_CAMERA_DEVICE2_PATH;
                            break;
                        }
                    }
                }

                return cameraName;
            }
            set { }
        }

        public ICommand ValueChangedCommand
        {
            get
            {
                return new RelayCommand(OnValueChanged);
            }
        }

        public ICommand SaveAllCommand
        {
            get
            {
                return new RelayCommand(SaveAll);
            }
        }

        public ICommand ResetAllCommand
        {
            get
            {
                return new RelayCommand(ResetAll);
            }
        }

        /// <summary>
        /// Ignores any command parameter that is not a CameraProperty; otherwise it saves the
        /// property's current value back to itself.
        /// </summary>
        void OnValueChanged(object obj)
        {
            Console.WriteLine("ValueChanged of slider");
            if (obj is CameraProperty)
            {
                var property = obj as CameraProperty;
                Console.WriteLine("ValueChanged slider from camera prop: " + property.Id + " value:" + property.Value);
                SaveCamProperty(property, property.Value);
            }
        }

        /// <summary>
        /// Looks up the saved default camera by name and path, and falls back to the first
        /// enumerated camera, or null when there are none.
        /// </summary>
        private CameraDescriptor GetDefaultCamera()
        {
            CameraDescriptor defaultCamera = null;
            if (camSettings.DefaultCamera != null)
            {
                defaultCamera = CameraDescriptor.Find(camSettings.DefaultCamera.Name, camSettings.DefaultCamera.DevicePath);
            }

            return defaultCamera ?? CameraDescriptor.GetAll().FirstOrDefault();
        }

        /// <summary>
        /// The old camera is disposed only when a different object replaces it, so passing the
        /// current instance again keeps it alive.
        /// </summary>
        private void SetCamera(CameraInterface camera)
        {
            if (this.Camera != null && this.Camera != camera)
            {
                this.Camera.Dispose();
            }

            this.Camera = camera;

            this.UpdateCameraSliders();
        }

        /// <summary>
        /// The collection is cleared first, so a null camera leaves it empty. A property is shown
        /// only if its lowercased Id is in AllowedProperties; a null allow-list shows nothing
        /// unless forceShowAll is true.
        /// </summary>
        private void UpdateCameraSliders(bool forceShowAll = false)
        {
            this.CameraPropertiesCollection.Clear();

            if (Camera != null)
            {
                Camera.Refresh();

                foreach (var camprop in Camera.GetSupportedProperties())
                {
                    if (forceShowAll || (camSettings.AllowedProperties != null && camSettings.AllowedProperties.Contains(camprop.Id.ToLower())))
                    {
                        Console.WriteLine("Adding property name:{0} value:{1} min:{2} max:{3} default:{4} stepping:{5}", camprop.Name, camprop.Value, camprop.Min, camprop.Max, camprop.Default, camprop.MinimumStepSize);
                        CameraPropertiesCollection.Add(camprop);
                    }
                }
            }

        }

        void SaveAll(object obj)
        {
            Console.WriteLine("SaveAll command");
            if (CameraPropertiesCollection != null && CameraPropertiesCollection.Count > 0)
            {
                foreach (var campropValue in CameraPropertiesCollection)
                {
                    SaveCamProperty(campropValue, campropValue.Value);
                }
            }
        }

        /// <summary>
        /// Null or unsupported properties are skipped. The flags are set to Manual before Save, so
        /// the value is stored as a manual setting.
        /// </summary>
        private void SaveCamProperty(CameraProperty Property, int value)
        {
            if (Property != null && Property.Supported == true)
            {
                Property.Value = value;
                Property.Flags = CameraPropertyFlags.Manual;
                Property.Save();
            }
        }

        void ResetAll(object obj)
        {
            Console.WriteLine("ResetAll command");
            if (CameraPropertiesCollection != null && CameraPropertiesCollection.Count > 0)
            {
                foreach (var campropValue in CameraPropertiesCollection)
                {
                    campropValue.ResetToDefault();
                    campropValue.Save();
                }
            }

            // Rebuilds the collection from a fresh Refresh, so the sliders show what the camera
            // reports after the reset.
            this.UpdateCameraSliders();
        }



    }
}
