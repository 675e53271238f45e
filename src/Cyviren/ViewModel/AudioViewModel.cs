/*
 * Empty view model that ViveSettingsViewModel shows as the audio settings page.
 */
namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class AudioViewModel : ViewModelBase
    {
        public AudioViewModel()
        {
        }
    }
}
