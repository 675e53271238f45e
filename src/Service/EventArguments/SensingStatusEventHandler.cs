namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    // Declare the delegate (if using non-generic pattern).
    public delegate void SensingStatusEventHandler(object source, SensingStatusEventArgs args);
}
