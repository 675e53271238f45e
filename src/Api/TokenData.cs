namespace TELVAREN.BravaFen.Runner.Api
{
    public class TokenData
    {
        public string token { get; set; }
    }
}
