/*
 * Runs the launcher's configuration, settings screens, licence check, demo download and tile
 * launch against real files in the machine-wide data folder and in temporary folders. A class
 * fixture starts two helper Python scripts once for the whole class; the licence check and the
 * demo download talk to them. Each test starts with the data folder deleted and the global
 * language and picture settings emptied. Afterwards it removes its own temporary folder, the data
 * folder and the launcher's download folder. Programs are small shell scripts that leave a marker
 * file when run, and pictures are text files whose content shows which copy was loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Bellabex.LicenseCheck;
using Launcher.Core.DataManagers;
using Launcher.Core.Resources;
using Launcher.Core.ViewModels;
using Launcher.ViewModels;
using Launcher.ViewModels.MainScreens;
using Norbezo.Extensions;
using Norbezo.Models;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// Starts the licence server stand-in (refuses every key) and the demo download stand-in.
    /// </summary>
    public sealed class Servers : IDisposable
    {
        /// <summary>
        /// A unique folder per run whose path is handed to the download script. Packages that tests
        /// place in it are what the splash screen downloads.
        /// </summary>
        public readonly string DemoRoot = Path.Combine(Path.GetTempPath(), "launcher-demo-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processes = new List<Process>();

        public Servers()
        {
            // The folder is created before the download script starts, because the script receives
            // its path.
            Directory.CreateDirectory(DemoRoot);
            Start("LicenceServer/licence_server.py", "47831");
            Start("DemoServer/demo_server.py", $"47832 \"{DemoRoot}\"");
        }

        private void Start(string script, string arguments)
        {
            // Walks up from the test binaries' folder until one contains "stubs", so the scripts
            // are found wherever the tests run from.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            var ready = new ManualResetEventSlim();
            // Standard output is redirected so the readiness line can be read, and redirection
            // requires UseShellExecute to be false.
            var process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", script)}\" {arguments}")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // A script counts as ready once it prints a line starting with "listening". A null
            // Data only marks the end of output.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) ready.Set(); };
            process.BeginOutputReadLine();
            _processes.Add(process);
            // Waits up to 10 seconds. A script that never reports fails the fixture and, with it,
            // every test in the class.
            Assert.True(ready.Wait(10000));
        }

        public void Dispose()
        {
            // Each process is killed and awaited before the folder it was given is deleted.
            foreach (var process in _processes) { process.Kill(); process.WaitForExit(); }
            Directory.Delete(DemoRoot, true);
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit create one Servers for all tests in this class and dispose it
    /// after the last one. IDisposable cleans up after each test.
    /// </summary>
    public class LauncherTests : IClassFixture<Servers>, IDisposable
    {
        /// <summary>
        /// The tests read and delete this folder directly and expect DataWrapper to write here, as
        /// the config.xml check below shows.
        /// </summary>
        private static readonly string Data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/Bellabex/LauncherV2/";
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
        private readonly Servers _servers;

        public LauncherTests(Servers servers)
        {
            _servers = servers;
            // GlobalSettings.Instance and the data folder are shared by every test, so both are
            // reset here. Without this, a language or logo saved by one test would be loaded by
            // the next.
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            Directory.CreateDirectory(_temp);
            GlobalSettings.Instance.AvailableLanguages.Clear();
            GlobalSettings.Instance.LogoPath = GlobalSettings.Instance.BackgroundPath = null;
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            // The download folder in the system temp path, where the splash screen leaves its
            // archives, is cleared so no test unpacks another's leftovers.
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "Launcher"))) Directory.Delete(Path.Combine(Path.GetTempPath(), "Launcher"), true);
        }

        private string TempFile(string name, string content)
        {
            var path = Path.Combine(_temp, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// An executable script that leaves "&lt;script&gt;.ran" when it runs.
        /// </summary>
        private string Script()
        {
            // $0 is the script's own path, so running it creates "<path>.ran" beside it.
            var path = TempFile("run.sh", "#!/bin/sh\ntouch \"$0.ran\"\n");
            // Waits for chmod so the script is executable before any test runs it.
            Process.Start("chmod", $"+x \"{path}\"").WaitForExit();
            return path;
        }

        private ApplicationViewModel App(string folder, string french, string english)
        {
            var app = new ApplicationViewModel();
            app.Model.NameFolder = folder;
            app.Model.LocalizedName[ELanguage.French] = french;
            app.Model.LocalizedName[ELanguage.English] = english;
            app.Model.LocalizedDescription[ELanguage.French] = "Description " + folder;
            app.Model.AppPath = Script();
            // The content differs per folder, so a loaded picture can be matched to its
            // application by reading it.
            app.Model.PictureLinePath = TempFile(folder + "-line.png", "line " + folder);
            app.Model.PictureGridPath = TempFile(folder + "-grid.png", "grid " + folder);
            return app;
        }

        private static CategoryViewModel Category(string id, string french, string english, params ApplicationViewModel[] apps)
        {
            var category = new CategoryViewModel();
            category.Model.CategoryId = id;
            category.Model.LocalizedName[ELanguage.French] = french;
            category.Model.LocalizedName[ELanguage.English] = english;
            foreach (var app in apps) category.Applications.Add(app);
            return category;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times, 100 ms apart (about 10 seconds), then checks once more after
            // the loop. A condition that turns true during the last sleep still counts.
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void FirstStartWritesTheDefaultSettingsInDemoMode()
        {
            // The constructor deleted the data folder, so this is a first start: config.xml is
            // written, there are no categories and the licence is inactive.
            DataWrapper.LoadConfiguration();
            Assert.True(File.Exists(Data + "config.xml"));
            Assert.Empty(DataWrapper.CategoryViewModels);
            Assert.False(DataWrapper.LicenseActive);

            // Emptied settings are replaced on the next load. The password becomes "a" and the
            // idle timer 90. The constructor cleared the languages, so French becomes both the
            // only available language and the current one.
            GlobalSettings.Instance.Password = null;
            GlobalSettings.Instance.IdleTimer = 0;
            DataWrapper.LoadConfiguration();
            Assert.Equal("a".ToSecureString().ToByteArray(), GlobalSettings.Instance.Password);
            Assert.Equal(90, GlobalSettings.Instance.IdleTimer);
            Assert.Equal(ELanguage.French, Assert.Single(GlobalSettings.Instance.AvailableLanguages));
            Assert.Equal(ELanguage.French, GlobalSettings.Instance.CurrentLanguage);
        }

        [Fact]
        public void CategoriesApplicationsAndSettingsAreSavedAndLoadedBack()
        {
            DataWrapper.LoadConfiguration();
            GlobalSettings.Instance.AvailableLanguages.Add(ELanguage.English);
            GlobalSettings.Instance.CurrentLanguage = ELanguage.English;
            GlobalSettings.Instance.Password = "secret".ToSecureString().ToByteArray();
            GlobalSettings.Instance.LogoPath = TempFile("mylogo.png", "logo");
            // Category "2" is added before "1", and Chess before Go. The assertions below
            // therefore show that the saved order is kept, not sorted by id or name.
            DataWrapper.CategoryViewModels.Add(Category("2", "Outils", "Tools", App("c", "Calculette", "Calculator")));
            DataWrapper.CategoryViewModels.Add(Category("1", "Jeux", "Games", App("b", "Echecs", "Chess"), App("a", "Go", "Go")));
            DataWrapper.SaveConfiguration();

            // Switching back to French before loading shows that the load restores the saved
            // English.
            GlobalSettings.Instance.CurrentLanguage = ELanguage.French;
            DataWrapper.LoadConfiguration();
            Assert.Equal(ELanguage.English, GlobalSettings.Instance.CurrentLanguage);
            Assert.Equal("secret".ToSecureString().ToByteArray(), GlobalSettings.Instance.Password);
            // Only the content is compared, so the logo path after loading may differ from the one
            // given.
            Assert.Equal("logo", File.ReadAllText(GlobalSettings.Instance.LogoPath));
            var categories = DataWrapper.CategoryViewModels;
            Assert.Equal(new[] { "Tools", "Games" }, categories.Select(c => c.Model.Name));
            Assert.Equal("Jeux", categories[1].Model.LocalizedName[ELanguage.French]);
            Assert.Equal(new[] { "Chess", "Go" }, categories[1].Applications.Select(a => a.Model.Name));
            var chess = categories[1].Applications[0].Model;
            Assert.Equal("Echecs", chess.LocalizedName[ELanguage.French]);
            Assert.Equal("Description b", chess.LocalizedDescription[ELanguage.French]);
            // The program path comes back exactly as saved; the pictures are checked only by their
            // content.
            Assert.Equal(Path.Combine(_temp, "run.sh"), chess.AppPath);
            Assert.Equal("line b", File.ReadAllText(chess.PictureLinePath));
            Assert.Equal("grid b", File.ReadAllText(chess.PictureGridPath));
        }

        [Fact]
        public void EditedAndDeletedApplicationsAndCategoriesStaySo()
        {
            DataWrapper.LoadConfiguration();
            DataWrapper.CategoryViewModels.Add(Category("1", "Jeux", "Games", App("a", "Go", "Go"), App("b", "Echecs", "Chess")));
            DataWrapper.CategoryViewModels.Add(Category("2", "Outils", "Tools", App("c", "Calculette", "Calculator")));
            DataWrapper.SaveConfiguration();
            DataWrapper.LoadConfiguration();

            // The application settings screen selects the first category; touching an application
            // opens it in the editor, whose category chooser lists every category.
            var categories = DataWrapper.CategoryViewModels;
            var settings = new ApplicationSettingViewModel();
            settings.GetData();
            Assert.Same(categories[0], settings.CurrentCategory);
            Assert.Same(categories, settings.EditorViewModel.Categories);
            // Touching the first application's button opens that same object in the editor.
            categories[0].Applications[0].ButtonViewModel.TouchCommand.Execute(null);
            Assert.Same(categories[0].Applications[0], settings.EditorViewModel.CurrentApplication);

            // Edits go straight into the loaded models; nothing reaches the files until
            // SaveConfiguration below.
            categories[0].Model.Name = "Jeux de plateau";
            var go = settings.EditorViewModel.CurrentApplication.Model;
            go.Name = "Jeu de go";
            // New pictures (Mono's folder names mix separators, so the kept-in-place branch misfires here).
            go.PictureLinePath = TempFile("new-line.png", "new line");
            go.PictureGridPath = TempFile("new-grid.png", "new grid");
            // The one-argument overload removes the application's folder "b" from the data folder
            // at once, before any save.
            DataWrapper.DeleteApplication(categories[0].Applications[1]);
            Assert.False(Directory.Exists(Data + "b"));
            var tools = categories[1];
            // The overload taking the category also removes its folder "c"; the category itself is
            // dropped from the list separately.
            DataWrapper.DeleteApplication(tools, tools.Applications[0]);
            categories.Remove(tools);
            Assert.False(Directory.Exists(Data + "c"));
            DataWrapper.SaveConfiguration();

            // After reloading, only the edited Games category remains. It holds only Go, with its
            // new name and its new grid picture.
            DataWrapper.LoadConfiguration();
            var games = Assert.Single(DataWrapper.CategoryViewModels);
            Assert.Equal("Jeux de plateau", games.Model.Name);
            var loaded = Assert.Single(games.Applications).Model;
            Assert.Equal("Jeu de go", loaded.Name);
            Assert.Equal("new grid", File.ReadAllText(loaded.PictureGridPath));
        }

        [Fact]
        public void PasswordChangeNeedsTheOldPasswordAndTheSameConfirmation()
        {
            DataWrapper.LoadConfiguration();
            var screen = new InterfaceScreenViewModel
            {
                OldPass = "wrong".ToSecureString(), NewPass = "new".ToSecureString(), ConfPass = "new".ToSecureString()
            };
            // OnValidatePassword's check (the command itself needs the WPF dispatcher).
            var checkSave = typeof(InterfaceScreenViewModel).GetMethod("CheckSave", BindingFlags.NonPublic | BindingFlags.Instance);
            // Reflection writes the method's out argument back into this array, so message[0]
            // holds the error text after each call.
            var message = new object[1];
            // The current password is the default "a" from the first load, so "wrong" fails with
            // the old-password message.
            Assert.False((bool)checkSave.Invoke(screen, message));
            Assert.Equal(LocalizableStrings.Save_ErrorOldPass, message[0]);
            screen.OldPass = "a".ToSecureString();
            screen.ConfPass = "other".ToSecureString();
            Assert.False((bool)checkSave.Invoke(screen, message));
            Assert.Equal(LocalizableStrings.Save_ErrorConfPass, message[0]);
            screen.ConfPass = "new".ToSecureString();
            // A correct old password with matching new password and confirmation passes.
            Assert.True((bool)checkSave.Invoke(screen, message));
        }

        [Fact]
        public void SettingsCannotCloseWhileANameOrFieldIsMissing()
        {
            // With both languages available, a category needs a name in each; the English name is
            // null here.
            GlobalSettings.Instance.AvailableLanguages.AddRange(new[] { ELanguage.French, ELanguage.English });
            var category = Category("1", "Jeux", null, App("a", "Go", "Go"));
            Assert.False(category.CanSave(out var message));
            Assert.Equal(LocalizableStrings.CatSave_Error, message);
            category.Model.LocalizedName[ELanguage.English] = "Games";
            Assert.True(category.CanSave(out message));

            var app = category.Applications[0];
            // Only a French description is set, yet the application passes, so an English
            // description is not required.
            Assert.True(app.CanSave(out message));
            // A mistyped program is refused, where saving it would lose the application.
            app.Model.AppPath += ".missing";
            Assert.False(app.CanSave(out message));
            Assert.Equal(LocalizableStrings.Save_ErrorField, message);
            // A missing picture path gives the same field error as a missing program.
            app.Model.PictureLinePath = null;
            Assert.False(app.CanSave(out message));
            Assert.Equal(LocalizableStrings.Save_ErrorField, message);
        }

        [Fact]
        public void AccountScreenStaysInDemoModeWhenTheKeyIsRefused()
        {
            // The stored key is refused on load, so the demo limits apply: one category and three
            // programs.
            Utils.SaveAndEncryptLauncherV2Key("STORED-KEY", 20, 8);
            DataWrapper.LoadConfiguration();
            Assert.Equal(1, DataWrapper.LauncherRights.RightDetail.CategoryLimit);
            Assert.Equal(3, DataWrapper.LauncherRights.RightDetail.ProgramLimit);

            var account = new AccountScreenViewModel();
            // Checking the licence with the refused key clears the stored key, as the empty
            // decrypted value shows.
            account.CheckLicense();
            Assert.Equal(LocalizableStrings.Licence_Inactif, account.LicenseStatus);
            Assert.Equal(string.Empty, Utils.DecryptAndGetLauncherV2Key());
            // The typed key is submitted through LicValCommand. Being refused, it sets the
            // invalid-key status and is not stored.
            account.LicenceCommand.Execute(null);
            account.LicenseKey = "TYPED-KEY";
            account.LicValCommand.Execute(null);
            Assert.Equal(LocalizableStrings.Licence_ErrorInvalide, account.LicenseStatus);
            Assert.False(DataWrapper.LicenseActive);
            Assert.Equal(string.Empty, Utils.DecryptAndGetLauncherV2Key());
        }

        [Fact]
        public void DemoContentIsDownloadedUnpackedAndLoaded()
        {
            // The package's data folder is an application folder as the launcher writes it.
            DataWrapper.LoadConfiguration();
            // The application folder "fx" that this save writes becomes the package's data folder
            // below.
            DataWrapper.CategoryViewModels.Add(Category("demo", "Effets", "Effects", App("fx", "Effets speciaux", "Special effects")));
            DataWrapper.SaveConfiguration();
            var package = Path.Combine(_servers.DemoRoot, "specialeffects");
            Directory.CreateDirectory(Path.Combine(package, "app"));
            File.WriteAllText(Path.Combine(package, "app", "effects.exe"), "program");
            // The package holds the program under "app" and the moved application folder under
            // "data".
            Directory.Move(Data + "fx", Path.Combine(package, "data"));
            // A fresh machine: neither the data folder nor the programs' folder exists.
            Directory.Delete(Data, true);
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "Launcher"))) Directory.Delete(Path.Combine(Path.GetTempPath(), "Launcher"), true);

            // Programs unpack under the test's own folder instead of the default location.
            SplashScreenViewModel.DefaultDirectory = _temp + "/Bellabex/";
            new SplashScreenViewModel().OnLaunchCompleted();
            // The download runs in the background, so the test polls for the unpacked program. Its
            // folder is named SpecialEffects although the package is "specialeffects".
            Assert.True(WaitFor(() => File.Exists(Path.Combine(_temp, "Bellabex", "SpecialEffects", "effects.exe"))));
            // The unpacked data folder brings back the application, and with it its category.
            DataWrapper.LoadConfiguration();
            var effects = Assert.Single(DataWrapper.CategoryViewModels);
            Assert.Equal("Effets speciaux", Assert.Single(effects.Applications).Model.Name);

            // Its category, missing from category.xml, is kept under its id once named.
            effects.Model.Name = "Effets";
            DataWrapper.SaveConfiguration();
            DataWrapper.LoadConfiguration();
            Assert.Equal("Effets", Assert.Single(DataWrapper.CategoryViewModels).Model.Name);
        }

        [Fact]
        public void ALaterStartUnpacksTheOneModuleItDownloaded()
        {
            // The splash's downloads as they land in the temporary folder: one archive per module.
            var temp = Path.Combine(Path.GetTempPath(), "Launcher");
            // Writes "<module>.dym" into the download folder as a zip holding the program under
            // "app/" and a settings file under "data/".
            void Downloaded(string module)
            {
                Directory.CreateDirectory(temp);
                using (var archive = new System.IO.Compression.ZipArchive(File.Create(Path.Combine(temp, module + ".dym")), System.IO.Compression.ZipArchiveMode.Create))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry("app/" + module + ".exe").Open())) writer.Write("program");
                    using (var writer = new StreamWriter(archive.CreateEntry("data/settings.xml").Open())) writer.Write("<Info />");
                }
            }
            // ExtractData is private, so it is called by reflection on a new splash view model,
            // with no download involved.
            var extractData = typeof(SplashScreenViewModel).GetMethod("ExtractData", BindingFlags.NonPublic | BindingFlags.Instance);
            SplashScreenViewModel.DefaultDirectory = _temp + "/Bellabex/";
            foreach (var module in new[] { "weather", "bookreader", "imageviewer" }) Downloaded(module);
            extractData.Invoke(new SplashScreenViewModel(), null);
            // Module folders get their own capitalization: "bookreader" unpacks into "BookReader".
            Assert.True(File.Exists(Path.Combine(_temp, "Bellabex", "BookReader", "bookreader.exe")));

            // The weather program is removed (its tile stays): the next start downloads its archive alone.
            Directory.Delete(Path.Combine(_temp, "Bellabex", "Weather"), true);
            // Only the weather archive is present for this run. It still unpacks, and its data
            // part lands in the data folder under "Weather".
            Downloaded("weather");
            extractData.Invoke(new SplashScreenViewModel(), null);
            Assert.True(File.Exists(Path.Combine(_temp, "Bellabex", "Weather", "weather.exe")));
            Assert.True(File.Exists(Data + "Weather/settings.xml"));
        }

        [Fact]
        public void AFailedSpecialEffectsDownloadIsNotUnpacked()
        {
            // The demo stand-in has no special-effects package: the download fails.
            if (Directory.Exists(Path.Combine(_servers.DemoRoot, "specialeffects"))) Directory.Delete(Path.Combine(_servers.DemoRoot, "specialeffects"), true);
            var temp = Path.Combine(Path.GetTempPath(), "Launcher");
            SplashScreenViewModel.DefaultDirectory = _temp + "/Bellabex/";
            new SplashScreenViewModel().OnLaunchCompleted();
            // The archive's appearance marks that the download attempt has happened.
            Assert.True(WaitFor(() => File.Exists(Path.Combine(temp, "specialeffects.dym"))));
            // Gives the background work a second to unpack, so the checks below show that the
            // failed archive was left alone.
            Thread.Sleep(1000);
            Assert.False(Directory.Exists(Path.Combine(temp, "specialeffects")));
            Assert.False(Directory.Exists(Path.Combine(_temp, "Bellabex", "SpecialEffects")));
        }

        [Fact]
        public void TouchingATileStartsItsProgramAlsoThroughAShortcut()
        {
            var script = Script();
            var app = new ApplicationViewModel();
            app.Model.AppPath = script;
            // TouchUpCommand starts the program in AppPath, and the marker file shows that it ran.
            app.TouchUpCommand.Execute(null);
            Assert.True(WaitFor(() => File.Exists(script + ".ran")));

            // A shell link whose link information holds the script as local base path.
            File.Delete(script + ".ran");
            // A 0x4C-byte header and a 0x1C-byte block are followed by the script path and a
            // terminating NUL in the system's default encoding.
            var link = new byte[0x4C + 0x1C];
            BitConverter.GetBytes(0x4C).CopyTo(link, 0);
            BitConverter.GetBytes(0x2).CopyTo(link, 0x14);
            BitConverter.GetBytes(0x1C).CopyTo(link, 0x4C + 0x10);
            File.WriteAllBytes(Path.Combine(_temp, "run.lnk"), link.Concat(Encoding.Default.GetBytes(script + "\0")).ToArray());
            // Pointing AppPath at the link instead of the script shows that touching a tile
            // follows a shortcut to its program.
            app.Model.AppPath = Path.Combine(_temp, "run.lnk");
            app.TouchUpCommand.Execute(null);
            Assert.True(WaitFor(() => File.Exists(script + ".ran")));
        }
    }
}
