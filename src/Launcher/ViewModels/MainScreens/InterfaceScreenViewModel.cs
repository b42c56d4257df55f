/*
 * Edits interface settings held in the GlobalSettings singleton: logo and background paths, the
 * default language, the set of available languages, and a password change. The two paths are
 * buffered in this object. GetData copies them in and Save writes them back, while language and
 * password changes reach GlobalSettings at once. A password change sets AskForValidation and
 * re-raises the three password notifications so bound views query the IDataErrorInfo indexer. It
 * then clears the flag and runs CheckSave. The outcome is published as a coloured popup through
 * the event aggregator.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Input;
using Norbezo.Models;
using Norbezo.ViewModels;
using Launcher.Core.Helpers;
using Launcher.Core.Events;
using Launcher.Models;
using Norbezo.Extensions;
using DataManager = Launcher.Core.DataManagers;
using Prism.Commands;
using Resources = Launcher.Core.Resources.LocalizableStrings;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using System.Windows.Media;
using Launcher.ViewModels.UiElements.Buttons;
using Norbezo.Localization;

namespace Launcher.ViewModels.MainScreens
{
    public class InterfaceScreenViewModel : BaseViewModel, System.ComponentModel.IDataErrorInfo, IRegion
    {
        /// <summary>
        /// Raised only after a successful password change, once the three password fields have been
        /// reset to empty.
        /// </summary>
        public event EventHandler ResetPassword;

        private ListButtonViewModel _listButton;
        public ListButtonViewModel ListButton
        {
            get => _listButton;
            set
            {
                _listButton = value;
                OnPropertyChanged(nameof(ListButton));
            }
        }

        private SecureString _oldPass;
        private SecureString _newPass;
        private SecureString _confPass;

        private string _logoPath;
        private ELanguage _defaultLanguage;
        /// <summary>
        /// Gates the indexer: while false, every field reports no error. Errors therefore appear
        /// only during the notification burst in OnValidatePassword. Being a plain field, setting
        /// it raises no notification.
        /// </summary>
        public bool AskForValidation = false;

        public SecureString OldPass
        {
            get => _oldPass;
            set
            {
                _oldPass = value;
                OnPropertyChanged(nameof(OldPass));
            }
        }

        public SecureString NewPass
        {
            get => _newPass;
            set
            {
                _newPass = value;
                OnPropertyChanged(nameof(NewPass));
            }
        }

        public SecureString ConfPass
        {
            get => _confPass;
            set
            {
                _confPass = value;
                OnPropertyChanged(nameof(ConfPass));
            }
        }

        public string LogoPath
        {
            get => _logoPath;
            set
            {
                _logoPath = value;
                OnPropertyChanged(nameof(LogoPath));
            }
        }

        private string _backgroundPath;


        public string BackgroundPath
        {
            get => _backgroundPath;
            set
            {
                _backgroundPath = value;
                OnPropertyChanged(nameof(BackgroundPath));
            }
        }


        public ELanguage DefaultLanguage
        {
            get => _defaultLanguage;
            set
            {
                _defaultLanguage = value;
                // Made current at once, so that the category names can be typed in it.
                DataManager.GlobalSettings.Instance.CurrentLanguage = value;
                OnPropertyChanged(nameof(DefaultLanguage));
            }
        }

        public ICommand ValidePasswordCommand { get; set; }
        public ICommand SelectLogoCommand { get; set; }
        public ICommand LanguageTouchedCommand { get; set; }
        public ICommand DeleteBackgroundCommand { get; set; }

        public InterfaceScreenViewModel()
        {
            ListButton = new ListButtonViewModel {Name = Resources.Settings_Interface.ToUpper()};
            ValidePasswordCommand = new DelegateCommand(OnValidatePassword);
            SelectLogoCommand = new DelegateCommand<object>(OnSelectLogo);
            LanguageTouchedCommand = new DelegateCommand<object>(OnLanguageTouched);
            DeleteBackgroundCommand = new DelegateCommand(OnDeleteBackground);
            // The label is rebuilt from the localized resource on every locale change, because it
            // is stored upper-cased rather than bound to the resource.
            ResourceManagerService.LocaleChanged += OnLocaleChanged;
        }

        private void OnDeleteBackground()
        {
            // Only the local copy is cleared; GlobalSettings.BackgroundPath keeps its value until
            // Save runs.
            BackgroundPath = null;
        }

        /// <summary>
        /// Toggles a language in AvailableLanguages: it is removed if present and added otherwise.
        /// </summary>
        private void OnLanguageTouched(object parameter)
        {
            // Unboxing cast: a null parameter or one that is not an ELanguage throws here.
            var language = (ELanguage)parameter;
            if (DataManager.GlobalSettings.Instance.AvailableLanguages.Contains(language))
            {
                DataManager.GlobalSettings.Instance.AvailableLanguages.Remove(language);
                // Removing the current language falls back to the first remaining one, or to
                // French when none are left. Example: available [English, French] with current
                // English; touching English leaves [French], and current becomes French.
                if (language == DataManager.GlobalSettings.Instance.CurrentLanguage)
                {
                    DataManager.GlobalSettings.Instance.CurrentLanguage =
                        DataManager.GlobalSettings.Instance.AvailableLanguages.Count > 0
                            ? DataManager.GlobalSettings.Instance.AvailableLanguages[0]
                            : ELanguage.French;
                }
                // Going through the property setter also writes CurrentLanguage again, with the
                // value just chosen, and notifies the view.
                if (language == DefaultLanguage)
                {
                    DefaultLanguage = DataManager.GlobalSettings.Instance.CurrentLanguage;
                }
            }
            else
            {
                // Adding a language changes neither the current nor the default language.
                DataManager.GlobalSettings.Instance.AvailableLanguages.Add(language);
            }
        }

        private void OnLocaleChanged(object s, LocaleChangedEventArgs e)
        {
            ListButton.Name = Resources.Settings_Interface.ToUpper();
        }

        /// <summary>
        /// Only the two paths are written here; languages and the password are written to
        /// GlobalSettings as they change.
        /// </summary>
        public void Save()
        {
            DataManager.GlobalSettings.Instance.LogoPath = LogoPath;
            DataManager.GlobalSettings.Instance.BackgroundPath = BackgroundPath;
        }

        /// <summary>
        /// Setting DefaultLanguage through its setter writes the same value back to
        /// GlobalSettings.CurrentLanguage.
        /// </summary>
        public void GetData()
        {
            LogoPath = DataManager.GlobalSettings.Instance.LogoPath;
            BackgroundPath = DataManager.GlobalSettings.Instance.BackgroundPath;
            DefaultLanguage = DataManager.GlobalSettings.Instance.CurrentLanguage;
        }

        private void OnSelectLogo(object parameter)
        {
            // Expected to be "Logo" or "Background". Any other value, or null, still opens the
            // dialog, but the chosen file is then ignored.
            var target = parameter as string;

            var ofd = new OpenFileDialog
            {
                DefaultExt = ".jpg",
                Filter =
                    "Image files (*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|All files (*.*)|*.*"
            };
            // ShowDialog returns a nullable bool, and null is treated like a cancel.
            if ((ofd.ShowDialog() ?? false)==true)
            {
                if (target == "Logo")
                {
                    LogoPath = ofd.FileName;
                }

                if (target == "Background")
                {
                    BackgroundPath = ofd.FileName;
                }
            }
            // Keyboard focus is cleared asynchronously at Render priority, whether or not a file
            // was picked.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Render,
                new Action(System.Windows.Input.Keyboard.ClearFocus));
        }

        private void OnValidatePassword()
        {
            // The order matters: the flag must be true while the three notifications are raised so
            // the indexer reports errors. It is reset afterwards so later typing shows no errors.
            AskForValidation = true;
            // Focus is cleared synchronously, before the notifications are raised.
            Application.Current.Dispatcher.Invoke(
                Keyboard.ClearFocus);


            OnPropertyChanged(nameof(OldPass));
            OnPropertyChanged(nameof(NewPass));
            OnPropertyChanged(nameof(ConfPass));

            AskForValidation = false;

            string msg;
            var converter = new BrushConverter();
            // The failure colour is the default; it is replaced only when CheckSave succeeds.
            var solidColorBrush = (SolidColorBrush)converter.ConvertFrom("#FFff8f6c");

            if (CheckSave(out msg))
            {
                // CheckSave has shown NewPass and ConfPass to be byte-equal, so storing the
                // confirmation stores the new password.
                DataManager.GlobalSettings.Instance.Password = ConfPass.ToByteArray();
                // The fields are reset to empty secure strings, not null, so later empty-checks
                // see an empty value.
                OldPass = "".ToSecureString();
                NewPass = "".ToSecureString();
                ConfPass = "".ToSecureString();

                if (ResetPassword!=null)
                {
                    ResetPassword(this, EventArgs.Empty);
                }
                solidColorBrush = (SolidColorBrush)converter.ConvertFrom("#FF8bc24c");
                msg = Resources.Save_Success;
            }
            LauncherAggregator.Instance.GetEvent<PopupEvent>().Publish(new PopupEventArgs
            {
                Message = msg,
                Background = solidColorBrush,
                ActiveTime = 5
            });
        }

        /// <summary>
        /// Runs three checks in order, and the first failure sets the message: all fields filled,
        /// old password equal to the stored bytes, new password equal to its confirmation. Example:
        /// an empty OldPass yields Save_ErrorField even if the other two differ.
        /// </summary>
        private bool CheckSave(out string errorMsg)
        {
            errorMsg = string.Empty;

            if (OldPass.IsNullOrEmpty() || NewPass.IsNullOrEmpty() ||
                ConfPass.IsNullOrEmpty())
            {
                errorMsg = Resources.Save_ErrorField;
                return false;
            }


            if (PasswordHashing.SequenceEquals(OldPass.ToByteArray(), DataManager.GlobalSettings.Instance.Password) ==
                false)
            {
                errorMsg = Resources.Save_ErrorOldPass;
                return false;
            }

            if (PasswordHashing.SequenceEquals(NewPass.ToByteArray(), ConfPass.ToByteArray()) == false)
            {
                errorMsg = Resources.Save_ErrorConfPass;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-field error text for IDataErrorInfo, where null means valid. For OldPass and
        /// ConfPass the mismatch check runs after the empty check, so when both fail its message
        /// overwrites the first.
        /// </summary>
        public string this[string columnName] {
            get {

                string error =null;
                switch (columnName)
                {
                    case nameof(OldPass):
                        // Reads the backing field here but the property in the next check; both
                        // hold the same value.
                        if (AskForValidation&&_oldPass.IsNullOrEmpty())
                        {
                            error = Resources.PwdDataVal_OldPass;
                        }

                        if (AskForValidation && PasswordHashing.SequenceEquals(
                                OldPass.ToByteArray(),
                                DataManager.GlobalSettings.Instance.Password) == false)
                        {
                            error = Resources.Save_ErrorOldPass;
                        }
                        break;
                    case nameof(NewPass):
                        if (AskForValidation && _newPass.IsNullOrEmpty())
                        {
                            error = Resources.PwdDataVal_NewPass;
                        }
                        break;
                    case nameof(ConfPass):
                        if (AskForValidation && _confPass.IsNullOrEmpty())
                        {
                            error = Resources.PwdDataVal_ConfPass;
                        }

                        if (AskForValidation && PasswordHashing.SequenceEquals(
                                NewPass.ToByteArray(),
                                ConfPass.ToByteArray()) == false)
                        {
                            error = Resources.PwdDataVal_ConfPass2;
                        }
                        break;
                }
                
                return error;
            }
        }

        /// <summary>
        /// No object-level error is reported; all errors are per field.
        /// </summary>
        public string Error => null;
    }
}
