/*
 * Carries a success flag and an error message as a plain result object.
 */
namespace TELVAREN.BravaFen.Runner.Service
{
    public class SaveMediaResponse
    {
        public SaveMediaResponse()
        {
        }

        public bool success { get; set; }

        public string errorMsg { get; set; }
    }
}
