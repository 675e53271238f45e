using System.Collections.Generic;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class AppConstants
    {
        /// <summary>
        /// Socket event that the server's messages come on.
        /// </summary>
        public const string CBMS_SOCKET_MSG = "CBMS_SOCKET_MSG";

        public const string MLFEATURE_DB_INPUT_ARGS = "--db=";
        public const string MLFEATURE_PIPENAME_INPUT_ARGS = "--pipe=";

        /// <summary>
        /// The ML feature program started for each feature.
        /// </summary>
        public static readonly Dictionary<MLFEAT_TYPE, string> APP_FEATURE_EXE_DICT = new Dictionary<MLFEAT_TYPE, string>()
        {
            { MLFEAT_TYPE.PEOPLE_COUNT, "people_detection_app.exe" },
            { MLFEAT_TYPE.AUDIO_APP, "audio_analysis_app.exe" },
            { MLFEAT_TYPE.FACE_MASK_DETECTION_APP, "face_mask_detection_app.exe" },
            { MLFEAT_TYPE.HAND_GESTURE, "bravaFen_cpu.exe" }
        };

        /// <summary>
        /// The database each program reads its captures from, at the path BlobsDBHandler opens.
        /// </summary>
        public static readonly Dictionary<MLFEAT_TYPE, string> APP_FEATURE_DBPATH_DICT = new Dictionary<MLFEAT_TYPE, string>()
        {
            { MLFEAT_TYPE.PEOPLE_COUNT, DBPath(StorageUtil.BravaFenFramesDBStorageName) },
            { MLFEAT_TYPE.AUDIO_APP, DBPath(StorageUtil.BravaFenAudioDBStorageName) },
            { MLFEAT_TYPE.FACE_MASK_DETECTION_APP, DBPath(StorageUtil.BravaFenFaceMaskDBStorageName) },
            { MLFEAT_TYPE.HAND_GESTURE, DBPath(StorageUtil.BravaFenFramesDBStorageName) }
        };

        private static string DBPath(string dbName)
        {
            return string.Format("{0}\\{1}", StorageUtil.VibeAIDBStorageLocation, dbName);
        }
    }
}
