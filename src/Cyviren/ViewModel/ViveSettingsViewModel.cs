/*
 * Switches the settings window between its pages by replacing CurrentSetting with a new view model
 * of the chosen kind, which raises a change notification. It starts on the general page. Each
 * command property returns a new RelayCommand whose action builds a fresh page view model, so no
 * state is kept from the page left behind.
 */
using TELVAREN.BravaFen.Runner.Utils;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    class ViveSettingsViewModel : ViewModelBase
    {
        ViewModelBase _currentSetting;
        public ViewModelBase CurrentSetting
        {
            get { return _currentSetting; }
            set
            {
                _currentSetting = value;
                OnPropertyChanged("CurrentSetting");
            }
        }

        public ViveSettingsViewModel()
        {
            // The backing field is set directly here, before any binding exists, so no change
            // notification is needed.
            _currentSetting = new GeneralViewModel();
        }

        public ICommand GeneralCommand
        {
            get
            {
                return new RelayCommand(ShowGeneralSettings);
            }
        }
        
        public ICommand VideoCommand
        {
            get
            {
                return new RelayCommand(ShowVideoSettings);
            }
        }

        public ICommand FiltersCommand
        {
            get
            {
                return new RelayCommand(ShowFilterSettings);
            }
        }

        public ICommand AnalyticsCommand
        {
            get
            {
                return new RelayCommand(ShowAnalyticsSettings);
            }
        }

        public ICommand VirtualBgCommand
        {
            get
            {
                return new RelayCommand(ShowVirtualBgSettings);
            }
        }

        public ICommand AudioCommand
        {
            get
            {
                return new RelayCommand(ShowAudioSettings);
            }
        }

        void ShowAudioSettings(object obj)
        {
            CurrentSetting = new AudioViewModel();
        }
        /// <summary>
        /// A new AnalyticsViewModel starts its own server lookup of the device, so each visit to
        /// this page repeats that check.
        /// </summary>
        void ShowAnalyticsSettings(object obj)
        {
            CurrentSetting = new AnalyticsViewModel();
        }
        void ShowVirtualBgSettings(object obj)
        {
            CurrentSetting = new VirtualBgViewModel();
        }
        void ShowVideoSettings(object obj)
        {
            CurrentSetting = new VideoViewModel();
        }
        void ShowFilterSettings(object obj)
        {
            CurrentSetting = new FiltersViewModel();
        }
        void ShowGeneralSettings(object obj)
        {
            CurrentSetting = new GeneralViewModel();
        }
    }
}
