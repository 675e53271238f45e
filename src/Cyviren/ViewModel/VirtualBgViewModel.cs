/*
 * Empty view model that ViveSettingsViewModel shows for its VirtualBgCommand.
 */
namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class VirtualBgViewModel : ViewModelBase
    {
        public VirtualBgViewModel()
        {
        }
    }
}
