using System.IO;
using System.IO.Compression;

namespace Norbezo.Archive
{
    /// <summary>
    /// Unpacks the compressed packages (.dym files: zip archives) downloaded by the programs.
    /// </summary>
    public static class GzipManager
    {
        /// <summary>
        /// Extracts every entry of the archive under the target folder, replacing files already there.
        /// </summary>
        public static void ExtractZipFile(string archivePath, string targetFolder)
        {
            using (var archive = ZipFile.OpenRead(archivePath))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(targetFolder, entry.FullName);
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
