/*
 * Drives the main window as a Container whose CurrentRegion is either the launcher screen or the
 * settings. Load reads the configuration and shows the launcher. The menu's OpenSetting shows a
 * password prompt, a matching password opens a new SettingsViewModel, and closing the settings
 * reloads everything through Load. Popup messages arrive through the PopupEvent of
 * LauncherAggregator and are shown until touched or until their ActiveTime runs out.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using Launcher.Core.DataManagers;
using Launcher.Core.Events;
using Launcher.Models;
using Launcher.ViewModels.MainScreens;
using Launcher.ViewModels.UiElements;
using Norbezo.Extensions;
using Prism.Commands;

namespace Launcher.ViewModels
{
    /// <summary>
    /// The main window: the launcher screen or the settings as current region, the menu, the
    /// settings password and the popup messages.
    /// </summary>
    public class MainViewModel : Container
    {
        private SettingsViewModel _settings;
        private bool _passwordVisible;
        private SecureString _password;
        private PopupEventArgs _popup;
        private string _backgroundPath;

        public MainViewModel()
        {
            Menu = new MenuViewModel();
            Menu.MenuTouched += OnMenuTouched;
            ValidatePasswordCommand = new DelegateCommand(OnValidatePassword);
            CancelPasswordCommand = new DelegateCommand(() => PasswordVisible = false);
            ClosePopupCommand = new DelegateCommand(() => Popup = null);
            // Popups can be published from anywhere once this view model is built, even before
            // Load runs.
            LauncherAggregator.Instance.GetEvent<PopupEvent>().Subscribe(OnPopup);
        }

        public MenuViewModel Menu { get; }

        public LauncherViewModel Launcher { get; private set; }

        /// <summary>
        /// The settings while they are open, else null.
        /// </summary>
        public SettingsViewModel Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public bool PasswordVisible
        {
            get { return _passwordVisible; }
            set
            {
                _passwordVisible = value;
                OnPropertyChanged("PasswordVisible");
            }
        }

        public SecureString Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// The message shown, else null.
        /// </summary>
        public PopupEventArgs Popup
        {
            get { return _popup; }
            set
            {
                _popup = value;
                OnPropertyChanged("Popup");
            }
        }

        public string BackgroundPath
        {
            get { return _backgroundPath; }
            set
            {
                _backgroundPath = value;
                OnPropertyChanged("BackgroundPath");
            }
        }

        public ICommand ValidatePasswordCommand { get; }

        public ICommand CancelPasswordCommand { get; }

        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Reads the configuration and shows the launcher screen with its categories.
        /// </summary>
        public void Load()
        {
            DataWrapper.LoadConfiguration();
            BackgroundPath = GlobalSettings.Instance.BackgroundPath;
            ShowLauncher();
        }

        private void ShowLauncher()
        {
            // The same LauncherViewModel is kept across reloads and only loaded again.
            Launcher = Launcher ?? new LauncherViewModel();
            Launcher.Load();
            CurrentRegion = Launcher;
        }

        private void OnMenuTouched(object sender, EAction action)
        {
            // Actions not listed here do nothing.
            switch (action)
            {
                case EAction.OpenSetting:
                    // Any earlier entry is cleared so the prompt opens empty.
                    Password = null;
                    PasswordVisible = true;
                    break;
                case EAction.CloseApp:
                    CloseApp();
                    break;
                case EAction.Shutdown:
                    // Starts the Windows shutdown command with no delay (/t 0): /s powers the
                    // machine off and /r restarts it.
                    Process.Start("shutdown", "/s /t 0");
                    break;
                case EAction.Reboot:
                    Process.Start("shutdown", "/r /t 0");
                    break;
            }
        }

        private static void CloseApp()
        {
            // Ends the WPF application, closing its windows.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// The settings open only with the password of the configuration; a wrong one is emptied.
        /// </summary>
        private void OnValidatePassword()
        {
            // A null password counts as wrong. The entered bytes are compared with the configured
            // value, and on a mismatch the prompt stays open with an empty field.
            if (Password == null || !PasswordHashing.SequenceEquals(Password.ToByteArray(), GlobalSettings.Instance.Password))
            {
                Password = null;
                return;
            }
            PasswordVisible = false;
            // The entry is cleared on success too, so it is not kept once the settings are open.
            Password = null;
            // A new settings view model is made on each opening and is dropped in OnCloseSetting.
            Settings = new SettingsViewModel();
            Settings.CloseSetting += OnCloseSetting;
            CurrentRegion = Settings;
        }

        /// <summary>
        /// Saving the settings emptied the categories: they are read again.
        /// </summary>
        private void OnCloseSetting(object sender, EventArgs e)
        {
            // The handler is removed before Settings is cleared, while the reference is still
            // there.
            Settings.CloseSetting -= OnCloseSetting;
            Settings = null;
            // Load re-reads the configuration and sets CurrentRegion back to the launcher.
            Load();
        }

        /// <summary>
        /// Shows the message for its ActiveTime in seconds, or until touched when it has none.
        /// </summary>
        private void OnPopup(PopupEventArgs args)
        {
            Popup = args;
            // An ActiveTime of 0 or less keeps the message until ClosePopupCommand runs.
            if (args.ActiveTime > 0)
            {
                Task.Delay(TimeSpan.FromSeconds(args.ActiveTime)).ContinueWith(_ =>
                {
                    // Only the popup this timer belongs to is closed: if popup A has 5 s and popup
                    // B arrives at 2 s, A's timer at 5 s finds B shown and leaves it.
                    if (Popup == args)
                        Popup = null;
                });
            }
        }
    }
}
