using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Bellabex.LicenseCheck;
using Launcher.Core.DataManagers;
using Launcher.Core.ViewModels;
using Launcher.ViewModels;
using Launcher.ViewModels.MainScreens;
using Norbezo.Extensions;
using Norbezo.Models;
using Xunit;

// The launcher tests share the data folder, the stand-ins' ports and the static data layer.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    public class StartTests : IClassFixture<Servers>, IDisposable
    {
        private static readonly string Data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/Bellabex/LauncherV2/";
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "launcher-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            GlobalSettings.Instance.AvailableLanguages.Clear();
            // The demo programs are installed: the splash has nothing to download.
            foreach (var demo in new[] { "Weather", "BookReader", "ImageViewer" }) Directory.CreateDirectory(Path.Combine(_temp, demo));
            SplashScreenViewModel.DefaultDirectory = _temp + "/";
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
        }

        // Mono cannot load LauncherViewModel (a Thickness field): the start runs up to showing it.
        private static void UpToTheLauncherScreen(Action start)
        {
            try { start(); } catch (TypeLoadException) { }
        }

        [Fact]
        public void SplashLaunchesInDemoModeAndTheSettingsOpenOnlyWithThePassword()
        {
            DataWrapper.LoadConfiguration();
            var app = new ApplicationViewModel();
            app.Model.NameFolder = "go";
            app.Model.LocalizedName[ELanguage.French] = "Go";
            app.Model.AppPath = app.Model.PictureLinePath = app.Model.PictureGridPath = Path.Combine(_temp, "go.png");
            File.WriteAllText(app.Model.AppPath, "picture");
            var games = new CategoryViewModel();
            games.Model.CategoryId = "1";
            games.Model.LocalizedName[ELanguage.French] = "Jeux";
            games.Applications.Add(app);
            DataWrapper.CategoryViewModels.Add(games);
            DataWrapper.SaveConfiguration();
            DataWrapper.CategoryViewModels = null;
            Utils.SaveAndEncryptLauncherV2Key("STORED-KEY", 20, 8);

            // The licence stand-in refuses the stored key: the splash drops it and asks to launch.
            var splash = new SplashScreenViewModel();
            var launched = new ManualResetEventSlim();
            splash.LaunchRequested += (s, e) => launched.Set();
            splash.Initialize();
            Assert.True(launched.Wait(20000));
            Assert.True(splash.Connected);
            Assert.False(splash.LicenseActive);
            Assert.Equal(string.Empty, Utils.DecryptAndGetLauncherV2Key());

            // The app's handler: the main view model reads the configuration, in demo mode.
            var main = new MainViewModel();
            UpToTheLauncherScreen(main.Load);
            Assert.Equal(1, DataWrapper.LauncherRights.RightDetail.CategoryLimit);
            Assert.Equal("Jeux", Assert.Single(DataWrapper.CategoryViewModels).Model.Name);

            main.Menu.SettingTouchCommand.Execute(null);
            Assert.True(main.PasswordVisible);
            main.Password = "b".ToSecureString();
            main.ValidatePasswordCommand.Execute(null);
            Assert.True(main.PasswordVisible);
            Assert.Null(main.Settings);
            main.Password = "a".ToSecureString();
            main.ValidatePasswordCommand.Execute(null);
            Assert.False(main.PasswordVisible);
            var settings = Assert.IsType<SettingsViewModel>(main.CurrentRegion);

            // English added and chosen as default: the category's name is typed in it, and it can be saved.
            var screen = settings.GeneralSettingViewModel.InterfaceScreenViewModel;
            screen.LanguageTouchedCommand.Execute(ELanguage.English);
            screen.DefaultLanguage = ELanguage.English;
            DataWrapper.CategoryViewModels[0].Model.Name = "Board games";
            Assert.True(DataWrapper.CategoryViewModels[0].CanSave(out _));

            // Saving (which needs the WPF dispatcher) writes the data and empties the categories;
            // closing the settings then reads them again.
            DataWrapper.SaveConfiguration();
            DataWrapper.CategoryViewModels.Clear();
            var closeSetting = (EventHandler)typeof(SettingsViewModel).GetField("CloseSetting", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
            UpToTheLauncherScreen(() => closeSetting(settings, EventArgs.Empty));
            Assert.Null(main.Settings);
            Assert.Equal("Board games", Assert.Single(DataWrapper.CategoryViewModels).Model.Name);
        }
    }
}
