/*
 * Exercises shared library helpers one test class per area: a browser link's URL matching and
 * touch callback, turning a PDF's pages into numbered JPEG files, the release-folder auto-updater,
 * connection probes against a Python licence server and a local HttpListener, the RestSharp async
 * wrapper's failure path, and Unix-time conversion. Tests that touch the disk or the network use a
 * fresh temporary folder or a loopback port of their own. The server-based probe finds its Python
 * script by walking up from the test binaries to the folder that holds stubs, and it needs python3
 * on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixrotor.ViewModels;
using Norbezo.Utils;
using RestSharp;
using Xunit;

namespace Library.Tests
{
    public class BrowserLinkTests
    {
        [Fact]
        public void LinkIsHighlightedForItsPagesAndNavigatesOnTouch()
        {
            var link = new LinkButtonViewModel("Menu", "http://www.example.test/menu");
            Assert.True(link.BelongTo("http://www.example.test/menu"));
            Assert.True(link.BelongTo("https://example.test/Menu/desserts?x=1"));
            Assert.False(link.BelongTo("http://www.example.test/"));
            Assert.False(link.BelongTo("http://other.test/menu"));
            Assert.False(link.BelongTo(null));

            string opened = null;
            // The touch command hands the link's URL to OnTouchProcess, and capturing it shows the
            // URL passes through unchanged.
            link.OnTouchProcess = url => opened = url;
            link.TouchCommand.Execute(null);
            Assert.Equal("http://www.example.test/menu", opened);
        }
    }

    public class PdfTests
    {
        [Fact]
        public void EachPageBecomesAJpegAndOldPagesGo()
        {
            // The trailing separator matters because the expected file names below are built by
            // plain concatenation with dir.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            // This page image is left over from an earlier, longer document, so generation must
            // delete it; keep.txt does not follow the pdfNNN.jpg pattern and must survive.
            File.WriteAllText(dir + "pdf009.jpg", "old page");
            File.WriteAllText(dir + "keep.txt", "other");
            var pdf = Path.Combine(dir, "doc.pdf");
            File.WriteAllBytes(pdf, TwoPagePdf());

            PDFs.GenerateImageFromPdf(pdf, dir);

            // Ordinal ordering makes the expected list deterministic: numbering is three-digit and
            // starts at one, so two pages give pdf001.jpg and pdf002.jpg.
            Assert.Equal(new[] { "doc.pdf", "keep.txt", "pdf001.jpg", "pdf002.jpg" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            var jpeg = File.ReadAllBytes(dir + "pdf001.jpg");
            // JPEG data begins with the bytes FF D8, so this checks that real JPEG output was
            // written and not just any file.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));

            // A missing source PDF must not throw and must write nothing, yet the output folder
            // has to exist afterwards, since Directory.GetFiles throws on a missing folder.
            var missing = Path.Combine(dir, "none") + Path.DirectorySeparatorChar;
            PDFs.GenerateImageFromPdf(pdf + ".missing", missing);
            Assert.Empty(Directory.GetFiles(missing));
        }

        /// <summary>
        /// Builds a minimal two-page PDF by hand: a catalog, a page tree and two blank pages, then
        /// a cross-reference table holding each object's byte offset, and a trailer pointing at the
        /// catalog.
        /// </summary>
        private static byte[] TwoPagePdf()
        {
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Each offset is read before its object is appended, so it is the position of that
            // object's "N 0 obj" line; a character count equals a byte offset here because the
            // text is all ASCII.
            var offsets = objects.Select((o, i) =>
            {
                var offset = pdf.Length;
                pdf.Append($"{i + 1} 0 obj\n{o}\nendobj\n");
                return offset;
            }).ToList();
            var xref = pdf.Length;
            // The xref section has objects + 1 entries: entry 0 is the required free-list head,
            // then one in-use line per object with a ten-digit offset. With four objects the
            // header is "0 5".
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            // startxref gives the offset of the xref keyword, recorded before the table was
            // appended, so a reader can find the table.
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }

    public class UpdateTests
    {
        [Fact]
        public async Task NewerReleaseIsFoundInstalledAndLinked()
        {
            // Lays out a local release feed (releases/Kiosk with a RELEASES index and one full
            // package) and an install root with version 1.0.0 in an app-1.0.0 folder; the updater
            // gets the releases folder path as its update URL.
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var releases = Path.Combine(temp, "releases", "Kiosk");
            var root = Path.Combine(temp, "apps");
            Directory.CreateDirectory(releases);
            Directory.CreateDirectory(Path.Combine(root, "Kiosk", "app-1.0.0"));
            // The package is a zip whose lib/net45 entry holds the exe. Its content is the version
            // text, so the test can tell which build was installed.
            using (var zip = ZipFile.Open(Path.Combine(releases, "Kiosk-1.1.0-full.nupkg"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("lib/net45/Kiosk.exe").Open()))
            {
                writer.Write("1.1.0");
            }
            // The index lists 1.0.0 and 1.1.0, but only the 1.1.0 package is created, so the
            // install must come from the newer entry's full package.
            File.WriteAllText(Path.Combine(releases, "RELEASES"),
                "0000000000000000000000000000000000000000 Kiosk-1.0.0-full.nupkg 100\n0000000000000000000000000000000000000000 Kiosk-1.1.0-full.nupkg 200\n");
            var updateUrl = Path.Combine(temp, "releases");

            // An update is found because 1.1.0 is newer than the installed app-1.0.0; after the
            // install the same check must return false.
            Assert.True(await AutoUpdaterUtils.CheckUpdate("Kiosk", root, updateUrl));
            var completed = false;
            await AutoUpdaterUtils.AutoUpdate("Kiosk", root, updateUrl, completedAction: () => completed = true);

            Assert.True(completed);
            var exe = Path.Combine(root, "Kiosk", "app-1.1.0", "Kiosk.exe");
            Assert.Equal("1.1.0", File.ReadAllText(exe));
            // The shortcut is read as text, and its first line must name the new version folder,
            // which shows the link was repointed.
            Assert.Contains("app-1.1.0", File.ReadAllLines(Path.Combine(root, "Kiosk", "Kiosk.lnk"))[0]);
            Assert.False(await AutoUpdaterUtils.CheckUpdate("Kiosk", root, updateUrl));

            // A declination installed under its own name is checked and updated under that name.
            Directory.CreateDirectory(Path.Combine(root, "KioskTable", "app-1.0.0"));
            // The first name selects the feed and its package, the second the install folder: the
            // new version lands under KioskTable while the exe keeps the name Kiosk.exe.
            await AutoUpdaterUtils.AutoUpdateDeclinationApp("Kiosk", "KioskTable", root, updateUrl);
            Assert.True(File.Exists(Path.Combine(root, "KioskTable", "app-1.1.0", "Kiosk.exe")));
        }
    }

    public class ConnectionTests
    {
        [Fact]
        public void ProbeAnswersOnlyWhileTheServerRuns()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            var ready = new ManualResetEventSlim();
            // The server prints a line starting with listening once it accepts connections, which
            // sets ready; stdout is redirected so that line can be read.
            var server = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "LicenceServer", "licence_server.py")}\" 47821")
                { UseShellExecute = false, RedirectStandardOutput = true });
            server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) ready.Set(); };
            server.BeginOutputReadLine();
            try
            {
                Assert.True(ready.Wait(10000));
                // The probe succeeds while the server runs and must fail after it is killed, so
                // this test expects the probe to depend on this local server.
                Assert.True(Common.CheckInternetConnection(5));
            }
            finally
            {
                // Killing the server and waiting for it in finally frees the port even when an
                // assertion fails, and does so before the offline check.
                server.Kill();
                server.WaitForExit();
            }
            Assert.False(Common.CheckInternetConnection(2));
        }

        [Fact]
        public void UrlExistsOnlyWhenTheServerFindsIt()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:47822/");
            listener.Start();
            // Serves exactly two requests, one for each FileExistOnUrl call: 200 for /menu.pdf and
            // 404 for any other path.
            var serving = Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/menu.pdf" ? 200 : 404;
                    context.Response.Close();
                }
            });
            try
            {
                Assert.True(Common.FileExistOnUrl("http://127.0.0.1:47822/menu.pdf"));
                Assert.False(Common.FileExistOnUrl("http://127.0.0.1:47822/none.pdf"));
                // The serving task ends only after both requests reached the listener.
                Assert.True(serving.Wait(5000));
            }
            finally
            {
                // Stopping in finally releases the prefix even if GetContext is still waiting.
                listener.Stop();
            }
        }

        [Fact]
        public void FailedAsyncRequestEndsItsTask()
        {
            // Nothing listens on this port, so the request fails. The task must end with a fault
            // wrapping an ApplicationException; a task left pending would make Wait return false,
            // and Assert.Throws would then fail.
            var task = RestRequestUtils.ExecuteAsync<object>(new RestClient("http://127.0.0.1:47823"), new RestRequest("none"));
            var error = Assert.Throws<AggregateException>(() => task.Wait(10000));
            Assert.IsType<ApplicationException>(error.InnerException);
        }
    }

    public class UnixTimeTests
    {
        [Fact]
        public void SecondsSinceTheEpoch()
        {
            // One day after the epoch is 86400 seconds.
            Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToUnixTime().TotalSeconds);
            // UnixTimeNow is read before the DateTimeOffset value, so it can equal it or lag by at
            // most two seconds, which gives the range -2 to 0.
            Assert.InRange(Common.UnixTimeNow() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 0);
        }
    }
}
