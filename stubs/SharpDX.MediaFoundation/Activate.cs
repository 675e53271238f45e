// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
namespace SharpDX.MediaFoundation
{
    /// <summary>
    /// One device source; its attributes hold what the enumeration found.
    /// </summary>
    public class Activate : MediaAttributes
    {
        public Activate() : base(1)
        {
        }
    }
}
