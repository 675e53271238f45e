/*
 * Exposes the auto-start setting for binding but stores nothing itself: reads and writes go
 * straight to the static RegistryHelper.isAutoStartEnabled, so all instances share one value.
 */
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class GeneralViewModel : ViewModelBase
    {
        public bool IsAutoStartEnabled
        {
            get
            {
                return RegistryHelper.isAutoStartEnabled;
            }

            set
            {
                RegistryHelper.isAutoStartEnabled = value;
                OnPropertyChanged("IsAutoStartEnabled");
            }
        }

        public GeneralViewModel()
        {
        }
    }
}
