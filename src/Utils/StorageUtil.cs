using System;
using System.IO;

namespace TELVAREN.BravaFen.Runner.Utils
{
    /// <summary>
    /// Where the captures are kept: one folder under the local application data.
    /// </summary>
    public static class StorageUtil
    {
        public const string BravaFenFramesDBStorageName = "BravaFenFrames.db";
        public const string BravaFenAudioDBStorageName = "BravaFenAudio.db";
        public const string BravaFenFaceMaskDBStorageName = "BravaFenFaceMask.db";

        public static string VibeAIDBStorageLocation
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BravaFen", "VibeAI"); }
        }

        public static void SetupStorage()
        {
            Directory.CreateDirectory(VibeAIDBStorageLocation);
        }

        /// <summary>
        /// The video file of a recording session.
        /// </summary>
        public static string GetStoragePath(string sessionId)
        {
            return Path.Combine(VibeAIDBStorageLocation, sessionId + ".mp4");
        }
    }
}
