// Stand-in for IWshRuntimeLibrary (Windows Script Host COM library): WshShell.CreateShortcut and
// IWshShortcut.TargetPath, read from the shortcut file's Shell Link format.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private const int HasLinkTargetIdList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int HeaderSize = 0x4C;

        public WshShortcut(string fullName)
        {
            TargetPath = File.Exists(fullName) ? ReadTarget(File.ReadAllBytes(fullName)) : string.Empty;
        }

        public string TargetPath { get; }

        /// <summary>
        /// The local base path of the link information (after the header and the optional item
        /// id list), or an empty string when the link has none.
        /// </summary>
        private static string ReadTarget(byte[] data)
        {
            var flags = System.BitConverter.ToInt32(data, 0x14);
            var position = HeaderSize;
            if ((flags & HasLinkTargetIdList) != 0)
            {
                position += 2 + System.BitConverter.ToUInt16(data, position);
            }
            if ((flags & HasLinkInfo) == 0)
            {
                return string.Empty;
            }
            var localBasePath = position + System.BitConverter.ToInt32(data, position + 0x10);
            var end = localBasePath;
            while (data[end] != 0)
            {
                end++;
            }
            return Encoding.Default.GetString(data, localBasePath, end - localBasePath);
        }
    }
}
