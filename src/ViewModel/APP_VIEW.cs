namespace TELVAREN.BravaFen.Runner.ViewModel
{
    /// <summary>
    /// Same members as Cyviren.ViewModel.APP_VIEW, but a distinct, non-convertible type.
    /// </summary>
    public enum APP_VIEW
    {
        PAGE_REGISTER,
        PAGE_MAIL_REDIRECTION,
        PAGE_DEVICE_MGR,
        PAGE_SETTING,
        PAGE_NONE
    }
}
