using System;
using System.Windows;
using Launcher.Core.ViewModels;
using Launcher.ViewModels;
using NLog;
using SplashScreen = Bellabex.Modules.SplashScreen.Views.SplashScreen;

namespace Launcher
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The process ends when the main window closes, so hiding the splash screen never shuts
            // the app down.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            DispatcherUnhandledException += (s, args) => LogManager.GetCurrentClassLogger().Error(args.Exception, args.Exception.Message);
            LaunchSplashScreen();
        }

        private void LaunchSplashScreen()
        {
            SplashScreen splashScreen = new SplashScreen
            {
                ViewModel = new SplashScreenViewModel()
            };
            splashScreen.Show();

            // LaunchRequested is raised on a pool thread: the main window is made on the UI thread.
            splashScreen.ViewModel.LaunchRequested += (c, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                splashScreen.Hide();
                LaunchApplication();
                splashScreen.ViewModel.OnLaunchCompleted();
            }));
            splashScreen.ViewModel.Initialize();
        }

        private void LaunchApplication()
        {
            MainViewModel mainViewModel = new MainViewModel();
            mainViewModel.Load();
            MainWindow = new MainWindow
            {
                DataContext = mainViewModel
            };
            MainWindow.Show();
            LogManager.GetCurrentClassLogger().Info("Launching the application");
        }
    }
}
