namespace TELVAREN.BravaFen.Runner.Service.EventArguments
{
    // Declare the delegate (if using non-generic pattern).
    public delegate void MLFeatureEventHandler(object source, MLFeatureEventArgs args);
}
