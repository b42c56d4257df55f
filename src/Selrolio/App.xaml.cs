/*
 * Starts the application: sets shutdown and logging, queues a Squirrel update when installed that
 * way, logs unhandled dispatcher exceptions, shows a splash screen and picks the UI culture. The
 * shell is built only when the splash view model raises LaunchRequested. That handler starts
 * statistics keyed on the MAC address, hides the splash and runs the MEF bootstrapper. The main
 * window is shown once the bootstrapper reports it is initialized, and closing it ends the app.
 */
using System;
using System.Data.Entity;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using Selrolio.Core.Localization;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;
using Selrolio.Common.Helpers;
using Norbezo.Statistics;
using Norbezo.Utils;
using Bellabex.Modules.SplashScreen.Models;
using Bellabex.Modules.SplashScreen.Views;
using NLog;
using WPFLocalizeExtension.Engine;
using SplashScreen = Bellabex.Modules.SplashScreen.Views.SplashScreen;

namespace Selrolio
{
	public partial class App : Application
	{
		public const string PackageId = "Selrolio";

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
			NLogHelper.SetDefaultConfig();
			SystemHelper.IsAppAlreadyRunning();

			TryUpdateApplication();

			DispatcherUnhandledException += OnDispatcherUnhandledException;
			LaunchSplashScreen();

			LocalizeDictionary.SetDefaultProvider(MainWindow, new ObjectLocalizeProvider());
			CultureInfo culture = CultureInfo.CurrentCulture;
			// When the system culture is not among the provider's available cultures, French
			// (fr-FR) is used instead.
			if (!LocalizeDictionary.Instance.DefaultProvider.AvailableCultures.Contains(culture))
			{
				culture = new CultureInfo("fr-FR");
			}
			LocalizeDictionary.Instance.Culture = culture;
		}

		private void LaunchApplication()
		{
			Bootsrapper bootsrapper = new Bootsrapper();
			bootsrapper.Initialized += (_, __) =>
			{
				Current.MainWindow.Show();
				try
				{
					SystemHelper.RemoveWindowsGesture(Current.MainWindow);
				}
				catch (Exception ex)
				{
					LogManager.GetCurrentClassLogger().Error(ex);
				}
			};
			bootsrapper.Run();
			LogManager.GetCurrentClassLogger().Info("Launching the application");
		}

		private void LaunchSplashScreen()
		{
			// Must be set before any SelrolioContext is used: the database is dropped and
			// recreated whenever the entity model changes, which discards its data.
			Database.SetInitializer(new DropCreateDatabaseIfModelChanges<SelrolioContext>());
			// Supplies the value that |DataDirectory| expands to in connection strings.
			AppDomain.CurrentDomain.SetData("DataDirectory", Tools.GetDataDirectory());
			SplashScreen splashScreen = new SplashScreen
			{
				ViewModel = new SplashScreenViewModel()
			};
			splashScreen.Show();

			ModelMaps.Initialize();
			splashScreen.ViewModel.Initialize();
			splashScreen.ViewModel.LaunchRequested += (c, e) =>
			{
				PhysicalAddress macAddress = SystemHelper.GetMacAddress();
				StatisticHelper.Initialize("Selrolio@" + macAddress, Environment.MachineName + ":licence", null);
				splashScreen.Hide();
				LaunchApplication();
			};

			LogManager.GetCurrentClassLogger().Info("Initialization of the splash screen done");
		}

		private void TryUpdateApplication()
		{
			if (AutoUpdaterUtils.IsInstalledWithSquirrel(PackageId, out string rootDirectory))
			{
				// BeginInvoke returns at once, so the update runs after startup has finished, when
				// the dispatcher reaches Render priority work.
				Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					AutoUpdaterUtils.AutoUpdate(PackageId, rootDirectory);
				}));
			}
		}

		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
		{
			// Handled stays false, so after logging WPF's default handling of the exception still
			// applies.
			LogManager.GetCurrentClassLogger().Error(dispatcherUnhandledExceptionEventArgs.Exception, dispatcherUnhandledExceptionEventArgs.Exception.Message);
		}
	}
}
