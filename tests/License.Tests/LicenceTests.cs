/*
 * Runs the licence client against a Python licence server started once per test class, checking
 * both what the client returns and which requests the server logged. LicenceServer waits for the
 * script's listening line and queues every other output line. Tests poll that queue with Saw,
 * because the output arrives on another thread. The last test stops the server to get the offline
 * answer and restarts it, so the shared fixture still serves later tests.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Rights;
using Norbezo.Utils;
using Xunit;

namespace License.Tests
{
    /// <summary>
    /// Starts the licence server stand-in on the port of App.config and keeps what it was sent.
    /// </summary>
    public sealed class LicenceServer : IDisposable
    {
        private Process _process;
        /// <summary>
        /// The process's output thread fills this queue. It is never cleared, so Saw can also match
        /// lines logged by earlier tests in the class.
        /// </summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public LicenceServer() => Start();

        public void Start()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            var ready = new ManualResetEventSlim();
            _process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "LicenceServer", "licence_server.py")}\" 47811")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Null Data marks the end of the stream. The first line starting with listening only
            // signals readiness; every other line is kept as a request.
            _process.OutputDataReceived += (s, e) => { if (e.Data == null) return; if (e.Data.StartsWith("listening")) ready.Set(); else Requests.Enqueue(e.Data); };
            _process.BeginOutputReadLine();
            // Start blocks for up to 10 s, so no request is sent before the server listens.
            Assert.True(ready.Wait(10000));
        }

        /// <summary>
        /// Whether the stand-in printed a matching request; its output arrives asynchronously.
        /// </summary>
        public bool Saw(Func<string, bool> match) => SpinWait.SpinUntil(() => Requests.Any(match), 5000);

        public void Stop()
        {
            _process.Kill();
            // Waiting for exit after Kill frees the port before Start runs again.
            _process.WaitForExit();
        }

        public void Dispose() => Stop();
    }

    public class LicenceTests : IClassFixture<LicenceServer>
    {
        private readonly LicenceServer _server;

        public LicenceTests(LicenceServer server) => _server = server;

        [Fact]
        public void TypedKeyIsRefused()
        {
            // Selrolio's SubscribeLicense then CheckLicense (ErrorNumber >= 0: online, LicenseActive = Success).
            var response = LicenseManager.SubscribeToUnlimitedDevices<RestoMenuRights>("TYPED-KEY");
            var check = LicenseManager.CheckRights<RestoMenuRights>("TYPED-KEY");
            Assert.False(response.Success);
            Assert.Null(response.ApiToken);
            Assert.False(check.Success);
            // For a refused key the client reports error 2; an unreachable server gives -2, as the
            // last test shows.
            Assert.Equal(2, check.ErrorNumber);
            // Each logged line starts with the request kind and includes its body, so matching the
            // quoted key and flag checks what was actually sent.
            Assert.True(_server.Saw(r => r.StartsWith("subscribe") && r.Contains("\"key\": \"TYPED-KEY\"") && r.Contains("\"unlimited\": \"true\"")));

            // The launcher's account screen: error 2 is shown as an invalid key, the demo limits stay.
            var launcher = LicenseManager.SubscribeTo<LauncherV2Rights>("TYPED-KEY", AppId.LauncherV2);
            Assert.False(launcher.Success);
            Assert.Equal(2, launcher.ErrorNumber);
            // Even when refused, the rights keep the demo limits, here a ProgramLimit of 3.
            Assert.Equal(3, launcher.RightDetail.ProgramLimit);
        }

        [Fact]
        public void StoredLauncherKeyIsEncryptedCheckedRefusedAndDeleted()
        {
            Assert.True(Utils.SaveAndEncryptLauncherV2Key("STORED-KEY", 20, 8));
            // The key file is written relative to the working folder and must not hold the key in
            // plain text, while decryption returns it unchanged.
            Assert.DoesNotContain("STORED-KEY", File.ReadAllText("licence-test/licence.key"));
            Assert.Equal("STORED-KEY", Utils.DecryptAndGetLauncherV2Key());

            // Launcher start-up (DataWrapper.GetLicenceRights): the stored key is sent and refused,
            // then deleted.
            var rights = LicenseManager.CheckRights<LauncherV2Rights>();
            // CheckRights with no key argument sends the stored key, as the logged check request
            // shows.
            Assert.False(rights.Success);
            Assert.Equal(2, rights.ErrorNumber);
            Assert.True(_server.Saw(r => r.StartsWith("check") && r.Contains("\"key\": \"STORED-KEY\"") && r.Contains("\"app\": \"LauncherV2\"")));
            // After deletion, reading the stored key gives an empty string.
            Assert.True(Utils.CheckAndDeleteLauncherV2Key());
            Assert.Equal(string.Empty, Utils.DecryptAndGetLauncherV2Key());
        }

        [Fact]
        public void UnsubscribeSendsTheKeyAndIsRefused()
        {
            // Selrolio's UnSubscribeLicense.
            var selrolio = LicenseManager.UnSubscribeTo<RestoMenuRights>("OLD-KEY");
            Assert.False(selrolio.Success);
            Assert.True(_server.Saw(r => r.StartsWith("unsubscribe") && r.Contains("\"key\": \"OLD-KEY\"")));

            // The account screen: error 2 (not 5), so the stored key stays.
            Assert.True(Utils.SaveAndEncryptLauncherV2Key("KEPT-KEY", 20, 8));
            // Without a key argument the stored key is sent, and a refusal with error 2 must leave
            // it stored.
            var launcher = LicenseManager.UnSubscribeTo<LauncherV2Rights>(AppId.LauncherV2);
            Assert.False(launcher.Success);
            Assert.Equal(2, launcher.ErrorNumber);
            Assert.True(_server.Saw(r => r.StartsWith("unsubscribe") && r.Contains("\"key\": \"KEPT-KEY\"")));
            Assert.Equal("KEPT-KEY", Utils.DecryptAndGetLauncherV2Key());
            // Removes the key so later tests start without one.
            Utils.CheckAndDeleteLauncherV2Key();
        }

        [Fact]
        public void UnreachableServerGivesTheOfflineAnswer()
        {
            // Checking the connection first shows that the failure below comes from stopping the
            // server.
            Assert.True(Common.CheckInternetConnection(2));
            _server.Stop();
            try
            {
                // Selrolio's CheckLicense takes its offline branch on ErrorNumber < 0.
                var rights = LicenseManager.CheckRights<RestoMenuRights>("ANY-KEY");
                Assert.False(rights.Success);
                Assert.Equal(-2, rights.ErrorNumber);
            }
            finally
            {
                // Restarting in finally keeps the class fixture usable even when an assertion
                // failed.
                _server.Start();
            }
        }
    }
}
