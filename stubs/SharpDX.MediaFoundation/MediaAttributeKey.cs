// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
using System;

namespace SharpDX.MediaFoundation
{
    public class MediaAttributeKey
    {
        public Guid Guid { get; private set; }

        public MediaAttributeKey(string guid)
        {
            Guid = new Guid(guid);
        }
    }
}
