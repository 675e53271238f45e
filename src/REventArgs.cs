namespace TELVAREN.BravaFen.Runner
{
    /// <summary>
    /// Carries a command and its text payload; defaults are CMD_NONE and an empty string, so
    /// handlers never see null.
    /// </summary>
    public class REventArgs
    {
        public RCommand Cmd { get; set; } = RCommand.CMD_NONE;
        public string Value { get; set; } = string.Empty;
    }
}
