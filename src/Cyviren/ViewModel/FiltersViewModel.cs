/*
 * Empty view model that ViveSettingsViewModel shows as the filter settings page.
 */
namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class FiltersViewModel : ViewModelBase
    {
        public FiltersViewModel()
        {
        }
    }
}
