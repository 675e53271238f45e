/*
 * Empty view model that ViveSettingsViewModel shows as the video settings page.
 */
namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class VideoViewModel : ViewModelBase
    {
        public VideoViewModel()
        {
        }
    }
}
