/*
 * Lists the app's pages; PAGE_NONE means no page is selected.
 */
namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public enum APP_VIEW
    {
        PAGE_REGISTER,
        PAGE_MAIL_REDIRECTION,
        PAGE_DEVICE_MGR,
        PAGE_SETTING,
        PAGE_NONE
    }
}
