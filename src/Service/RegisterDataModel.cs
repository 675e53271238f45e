namespace TELVAREN.BravaFen.Runner.Service
{
    public class RegisterDataModel
    {
        public bool Registered { get; set; }
    }
}
