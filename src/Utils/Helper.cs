using System;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class Helper
    {
        public static string GetUserDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        public static string ToSortableString(DateTime dateTime)
        {
            return dateTime.ToString("s");
        }
    }
}
