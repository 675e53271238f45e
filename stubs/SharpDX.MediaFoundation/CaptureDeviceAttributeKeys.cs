// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
using System;

namespace SharpDX.MediaFoundation
{
    public static class CaptureDeviceAttributeKeys
    {
        public static readonly MediaAttributeKey<Guid> SourceType = new MediaAttributeKey<Guid>("c60ac5fe-252a-478f-a0ef-bc8fa5f7cad3");
        public static readonly MediaAttributeKey<Guid> SourceTypeVideoCapture = new MediaAttributeKey<Guid>("8ac3587a-4ae7-42d8-99e0-0a6013eef90f");
        public static readonly MediaAttributeKey<string> SourceTypeVidcapSymbolicLink = new MediaAttributeKey<string>("58f0aad8-22bf-4f8a-bb3d-d2c4978c6e2f");
    }
}
