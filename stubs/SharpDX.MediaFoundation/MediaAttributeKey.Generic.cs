// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
namespace SharpDX.MediaFoundation
{
    /// <summary>
    /// A key whose value is of type T.
    /// </summary>
    public class MediaAttributeKey<T> : MediaAttributeKey
    {
        public MediaAttributeKey(string guid) : base(guid)
        {
        }
    }
}
