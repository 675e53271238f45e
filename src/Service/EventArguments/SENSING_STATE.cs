namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    /// <summary>
    /// NONE is not zero, so default(SENSING_STATE) matches no named member.
    /// </summary>
    public enum SENSING_STATE
    {
        PROGRESS = 0x1111,
        COMPLETE = 0x1112,
        NONE = 0x1113
    }
}
