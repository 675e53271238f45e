/*
 * Shows the auto-start switch by reading and writing a static flag on RegistryHelper, and raises
 * SwitchBackEvent when the back command runs.
 */
using System;
using System.Windows.Input;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class AutoStartSettingsViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(AutoStartSettingsViewModel));

        public AutoStartSettingsViewModel()
        {
        }

        public bool IsAutoStartEnabled
        {
            get
            {
                return RegistryHelper.isAutoStartEnabled;
            }

            set
            {
                // The static flag is written before the change notice, so a binding that rereads
                // the property gets the new value.
                RegistryHelper.isAutoStartEnabled = value;
                this.OnPropertyChanged("IsAutoStartEnabled");
            }
        }

        public ICommand BackCommand
        {
            get
            {
                // Each read builds a new RelayCommand bound to SwitchBack.
                return new RelayCommand(SwitchBack);
            }
        }

        public event EventHandler SwitchBackEvent;
        void SwitchBack(object obj)
        {
            this.SwitchBackEvent?.Invoke(this, null);
        }
    }
}
