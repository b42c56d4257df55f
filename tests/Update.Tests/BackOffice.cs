using System;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Bellabex.Modules.Ads.Model;
using Selrolio.Common.Helpers;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;
using Xunit;

namespace Update.Tests
{
    /// <summary>
    /// An empty file database, and the back-office stand-in on the port of App.config serving a
    /// copy of a data file of BackOffice/ (Serve swaps it). Media files land in the program's data
    /// folder; what the tests put there is removed at the end.
    /// </summary>
    public sealed class BackOffice : IDisposable
    {
        private Process _process;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selrolio-update-tests-" + Guid.NewGuid());
        /// <summary>
        /// Holds the data directory path only when that directory did not exist as the fixture was
        /// built. Dispose then deletes the whole directory; otherwise it deletes only the four
        /// known media files.
        /// </summary>
        private readonly string _created = !Directory.Exists(Tools.GetDataDirectory()) ? Tools.GetDataDirectory() : null;

        public BackOffice()
        {
            Directory.CreateDirectory(_folder);
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackOffice")))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            // catalogue.json has to exist before Start passes its path to the stub.
            Serve("first.json");
            // A connection string using |DataDirectory| now resolves into the temporary folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", _folder);
            // The database is dropped and recreated whenever the context's model differs from the
            // one it was built with.
            Database.SetInitializer(new DropCreateDatabaseIfModelChanges<SelrolioContext>());
            ModelMaps.Initialize();
            Start();
        }

        public void Serve(string dataFile) => File.Copy(Path.Combine(_folder, dataFile), Path.Combine(_folder, "catalogue.json"), true);

        public void Start()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            // Set from the output handler when the stub writes a line starting with "listening".
            // Without BeginOutputReadLine, OutputDataReceived never fires.
            var ready = new ManualResetEventSlim();
            _process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "BackOffice", "back_office.py")}\" \"{Path.Combine(_folder, "catalogue.json")}\" 47812")
                { UseShellExecute = false, RedirectStandardOutput = true });
            _process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) ready.Set(); };
            _process.BeginOutputReadLine();
            // The fixture fails if the stub is not ready within 10 seconds.
            Assert.True(ready.Wait(10000));
        }

        public void Stop()
        {
            _process.Kill();
            // Waiting for exit means the process is gone before Stop returns, so a following Start
            // launches a fresh stub.
            _process.WaitForExit();
        }

        public void Dispose()
        {
            // The stub is stopped before its folder is deleted.
            Stop();
            Directory.Delete(_folder, true);
            if (_created != null)
                Directory.Delete(_created, true);
            else
                foreach (var file in new[] { "burger.jpg", "background.jpg", "pub.jpg", "pub2.mp4" })
                    File.Delete(Tools.ToDataPath(file));
        }
    }
}
