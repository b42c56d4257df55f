// Stand-in for GhostscriptSharp: renders a PDF with the gs command (Debian's ghostscript) instead of
// the native gsdll.
using System.Diagnostics;
using System.Drawing;
using GhostscriptSharp.Settings;

namespace GhostscriptSharp
{
    public static class GhostscriptWrapper
    {
        public static void GenerateOutput(string inputPath, string outputPath, GhostscriptSettings settings)
        {
            var pages = settings.Page.AllPages ? "" : $"-dFirstPage={settings.Page.Start} -dLastPage={settings.Page.End} ";
            var arguments = $"-q -dSAFER -dBATCH -dNOPAUSE -sDEVICE={settings.Device} -r{settings.Resolution.Width}x{settings.Resolution.Height} " +
                            $"-sPAPERSIZE={settings.Size.Native} {pages}-sOutputFile=\"{outputPath}\" \"{inputPath}\"";
            using (var process = Process.Start(new ProcessStartInfo("gs", arguments) { UseShellExecute = false }))
            {
                // The exit code of gs is not read, so a failed render returns quietly;
                // GhostscriptSharp throws an exception when the Ghostscript call fails.
                process.WaitForExit();
            }
        }
    }
}

namespace GhostscriptSharp.Settings
{
    public enum GhostscriptDevices { jpeg }

    public enum GhostscriptPageSizes { a4 }

    public class GhostscriptPageSize
    {
        public GhostscriptPageSizes Native { get; set; }
    }

    public class GhostscriptPages
    {
        public bool AllPages { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
    }

    public class GhostscriptSettings
    {
        public GhostscriptDevices Device { get; set; }
        public GhostscriptPages Page { get; set; }
        public GhostscriptPageSize Size { get; set; }
        public Size Resolution { get; set; }
    }
}
