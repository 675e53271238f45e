using System;

namespace TELVAREN.BravaFen.Runner.Utils
{
    /// <summary>
    /// Every server address comes from one setting, the environment variable BRAVAFEN_SERVER.
    /// </summary>
    public static class UrlUtils
    {
        public const string ServerSetting = "BRAVAFEN_SERVER";
        public const string DefaultServer = "http://localhost:3000";

        public static string ApiBaseUrl
        {
            get { return (Environment.GetEnvironmentVariable(ServerSetting) ?? DefaultServer).TrimEnd('/'); }
        }

        public static string BravaFenSocket_URL
        {
            get { return ApiBaseUrl; }
        }

        public static string BravaFenAnalyticsUrl
        {
            get { return ApiBaseUrl + "/analytics"; }
        }

        public static string HelpUrl
        {
            get { return ApiBaseUrl + "/help"; }
        }
    }
}
