using System;
using System.IO;

namespace Selrolio.Common.Helpers
{
    /// <summary>
    /// Paths of the program's data folder, %ProgramData%\Bellabex\Selrolio, where the database and
    /// the downloaded media live.
    /// </summary>
    public static class Tools
    {
        public static string GetDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio";
        }

        public static string ToDataPath(string relativePath)
        {
            return GetDataDirectory() + "\\" + relativePath;
        }

        /// <summary>
        /// The path, relative to the data folder, where a download waits before it is installed.
        /// </summary>
        public static string GetTemPath(string fileName)
        {
            return "Temp\\" + fileName;
        }

        /// <summary>
        /// True when the media's url lies in a thumbnail folder, so that its file does not
        /// overwrite the full-size picture of the same name.
        /// </summary>
        public static bool IsFromThumbnailFolder(string url, string filePath)
        {
            var folder = Path.GetFileName(Path.GetDirectoryName(new Uri(url).AbsolutePath.Replace('/', Path.DirectorySeparatorChar)));
            return folder != null && folder.StartsWith("thumb", StringComparison.OrdinalIgnoreCase);
        }
    }
}
