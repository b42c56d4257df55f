/*
 * Drives the account screen's license state. CheckLicense asks LicenseManager for rights and
 * switches to the full or demo state. SetFullVersion and SetDemoVersion set the labels and swap
 * the two license commands. In demo state they subscribe with the entered key or return to demo.
 * In full state they unsubscribe or cancel and restore the stored key. The shared flag
 * DataWrapper.LicenseActive records which state is current; OnLocaleChanged and OnLicense read it,
 * and SetFullVersion also stores the rights in DataWrapper.LauncherRights.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Norbezo.Localization;
using Norbezo.ViewModels;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Models;
using Bellabex.LicenseCheck.Rights;
using Launcher.Core.DataManagers;
using Launcher.Models;
using Resources = Launcher.Core.Resources.LocalizableStrings;
using Launcher.ViewModels.UiElements.Buttons;
using Launcher.Views;
using Prism.Commands;

namespace Launcher.ViewModels.MainScreens
{
    public class AccountScreenViewModel : BaseViewModel, IRegion, ILicenseManagement
    {
        #region Properties

        public ListButtonViewModel ListButton
        {
            get
            {
                return _listButton;
            }
            set
            {
                _listButton = value;
                OnPropertyChanged("ListButton");
            }
        }

        public string LicenseStatus
        {
            get
            {
                return _licenseStatus;
            }
            set
            {
                _licenseStatus = value;
                OnPropertyChanged("LicenseStatus");
            }
        }

        public string LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            set
            {
                _licenseKey = value;
                OnPropertyChanged("LicenseKey");
            }
        }

        public bool LicenseActive { get; set; }

        public string ButtonContent
        {
            get
            {
                return _buttonContent;
            }
            set
            {
                _buttonContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        public string ValidContent
        {
            get
            {
                return _validContent;
            }
            set
            {
                _validContent = value;
                OnPropertyChanged("ValidContent");
            }
        }

        public string CancelContent
        {
            get
            {
                return _cancelContent;
            }
            set
            {
                _cancelContent = value;
                OnPropertyChanged("CancelContent");
            }
        }

        /// <summary>
        /// OnLicense sets this to true to open the license panel, and every state change below sets
        /// it back to false.
        /// </summary>
        public bool LicenceVisible
        {
            get
            {
                return _licenceVisible;
            }
            set
            {
                _licenceVisible = value;
                OnPropertyChanged("LicenceVisible");
            }
        }

        /// <summary>
        /// Replaced by SetDemoVersion and SetFullVersion, so it is null until one of them runs,
        /// normally through CheckLicense. Together with LicDemCommand, it changes meaning with the
        /// license state.
        /// </summary>
        public ICommand LicValCommand
        {
            get
            {
                return _licValCommand;
            }
            set
            {
                _licValCommand = value;
                OnPropertyChanged("LicValCommand");
            }
        }

        public ICommand LicDemCommand
        {
            get
            {
                return _licDemCommand;
            }
            set
            {
                _licDemCommand = value;
                OnPropertyChanged("LicDemCommand");
            }
        }

        /// <summary>
        /// Set once in the constructor; it opens the license panel through OnLicense.
        /// </summary>
        public ICommand LicenceCommand { get; set; }

        #endregion

        #region Fields

        private ListButtonViewModel _listButton;
        private string _licenseStatus;
        private string _licenseKey;
        private string _buttonContent;
        private string _validContent;
        private string _cancelContent;
        private bool _licenceVisible;
        private ICommand _licValCommand;
        private ICommand _licDemCommand;

        #endregion

        #region Constructor

        public AccountScreenViewModel()
            : base()
        {
            ListButton = new ListButtonViewModel
            {
                Name = Resources.Settings_Compte.ToUpper()
            };
            LicenceCommand = new DelegateCommand(OnLicense);
            // Labels are rebuilt in the new language on each locale change through
            // OnLocaleChanged.
            ResourceManagerService.LocaleChanged += OnLocaleChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Picks the same label sets as SetDemoVersion and SetFullVersion, based on
        /// DataWrapper.LicenseActive, but leaves LicenseKey and the commands alone. An
        /// offline-active status is replaced here by Licence_Actif.
        /// </summary>
        private void OnLocaleChanged(object s, LocaleChangedEventArgs e)
        {
            ListButton.Name = Resources.Settings_Compte.ToUpper();
            if (!DataWrapper.LicenseActive)
            {
                LicenseStatus = Resources.Licence_Inactif;
                ButtonContent = Resources.Bouton_Licence_Save;
                CancelContent = Resources.Bouton_Licence_Dem;
                ValidContent = Resources.Bouton_Licence_Val;
            }
            else
            {
                LicenseStatus = Resources.Licence_Actif;
                ButtonContent = Resources.Bouton_Licence_Unsub;
                CancelContent = Resources.Bouton_Licence_Can;
                ValidContent = Resources.Bouton_Licence_Conf;

            }
        }

        #region ######## LICENCE ########
        public void CheckLicense()
        {
            LicenseStatus = Resources.Licence_Check;

            // On success, SetFullVersion stores res in DataWrapper.LauncherRights, whose limits
            // the settings screen reads.
            LauncherV2Rights res = LicenseManager.CheckRights<LauncherV2Rights>(AppId.LauncherV2);

            if (res.Success)
            {
                SetFullVersion(res);
            }
            else
            {
                // On failure, the stored key is removed before switching to demo; the result of
                // the deletion is not checked here.
                Utils.CheckAndDeleteLauncherV2Key();
                SetDemoVersion();

            }
        }

        public void UnSubscribeLicense()
        {
            
            LauncherV2Rights res = LicenseManager.UnSubscribeTo<LauncherV2Rights>(AppId.LauncherV2);

            // A null result is reported as Licence_ServerIssue. A successful unsubscribe switches
            // to demo only if the stored key could be deleted; otherwise the status shows
            // Licence_ErrorSuppr and the full state stays.
            if (res != null)
            {
                if (res.Success)
                {
                    if (Utils.CheckAndDeleteLauncherV2Key())
                        SetDemoVersion();
                    else
                        LicenseStatus = Resources.Licence_ErrorSuppr;

                }
                else
                {
                    // Maps the error code to a status text. Codes 0 and 4, and any code not
                    // listed, leave the status unchanged. Code 5 also deletes the stored key.
                    // DataWrapper.LicenseActive is not changed on this path.
                    switch (res.ErrorNumber)
                    {
                        case 0:
                            break;
                        case 1:
                            LicenseStatus = Resources.Licence_Error1;
                            break;
                        case 2:
                            LicenseStatus = Resources.Licence_ErrorInvalide;
                            break;
                        case 3:
                            LicenseStatus = Resources.Licence_ErrorApp;
                            break;
                        case -1:
                            LicenseStatus = Resources.Licence_Demo;
                            break;
                        case 4:
                            break;
                        case -2:
                            LicenseStatus = Resources.Licence_ErrorLogToWebsite;
                            break;
                        case 5:
                            LicenseStatus = Resources.Licence_ErrorAlreadyUse;
                            Utils.CheckAndDeleteLauncherV2Key();
                            break;
                            
                    }
                }
            }
            else
                LicenseStatus = Resources.Licence_ServerIssue;

        }

        public void SubscribeLicense(string licenseKey)
        {
            
            LauncherV2Rights res = LicenseManager.SubscribeTo<LauncherV2Rights>(licenseKey, AppId.LauncherV2);

            if (res != null)
            {
                if (res.Success)
                {
                    // The key is saved with the program and category limits from the returned
                    // rights, and the full state is set only if saving succeeds; otherwise the
                    // status shows Licence_ErrorEcriture.
                    if (Utils.SaveAndEncryptLauncherV2Key(licenseKey, res.RightDetail.ProgramLimit, res.RightDetail.CategoryLimit))
                        SetFullVersion(res);
                    else
                        LicenseStatus = Resources.Licence_ErrorEcriture;

                }
                else
                {
                    // Any failed subscribe clears the shared flag but leaves the commands and
                    // labels as they were.
                    DataWrapper.LicenseActive = false;

                    // This mapping differs from the unsubscribe one: here code 3 gives
                    // Licence_ErrorAlreadyUse, and codes 0 and any unlisted code leave the status
                    // unchanged.
                    switch (res.ErrorNumber)
                    {
                        case 0:
                            break;
                        case 1:
                            LicenseStatus = Resources.Licence_Error1;
                            break;
                        case 2:
                            LicenseStatus = Resources.Licence_ErrorInvalide;
                            break;
                        case 3:
                            LicenseStatus = Resources.Licence_ErrorAlreadyUse;
                            break;
                        case -1:
                            LicenseStatus = Resources.Licence_Demo;
                            break;
                        case -2:
                            LicenseStatus = Resources.Licence_ErrorLogToWebsite;
                            break;
                    }
                }
            }
            else
                LicenseStatus = Resources.Licence_ServerIssue;
        }

        /// <summary>
        /// In demo state the key field shows the Licence_Demo text, LicValCommand subscribes with
        /// whatever LicenseKey holds, and LicDemCommand resets to demo.
        /// </summary>
        private void SetDemoVersion()
        {
            LicValCommand = new DelegateCommand(LicOnValidate);
            LicDemCommand = new DelegateCommand(LicOnDemo);
            LicenseStatus = Resources.Licence_Inactif;
            LicenseKey = Resources.Licence_Demo;
            ButtonContent = Resources.Bouton_Licence_Save;
            CancelContent = Resources.Bouton_Licence_Dem;
            ValidContent = Resources.Bouton_Licence_Val;
            DataWrapper.LicenseActive = false;
            LicenceVisible = false;
        }


        /// <summary>
        /// In full state LicValCommand unsubscribes and LicDemCommand closes the panel, restoring
        /// the stored key.
        /// </summary>
        private void SetFullVersion(LauncherV2Rights res)
        {
            DataWrapper.LauncherRights = res;
            LicValCommand = new DelegateCommand(LicOnUnSubscribe);
            LicDemCommand = new DelegateCommand(LicOnCancel);
            LicenseStatus = Resources.Licence_Actif;
            // A successful result that carries ErrorNumber -1 or -2 is shown as active offline.
            if (res.ErrorNumber == -2 || res.ErrorNumber == -1)
                LicenseStatus = Resources.Licence_ActifOffLine;
            // The key shown is read back from encrypted storage, not taken from what was typed.
            LicenseKey = Utils.DecryptAndGetLauncherV2Key();
            DataWrapper.LicenseActive = true;
            ButtonContent = Resources.Bouton_Licence_Unsub;
            CancelContent = Resources.Bouton_Licence_Can;
            ValidContent = Resources.Bouton_Licence_Conf;
            LicenceVisible = false;
        }

        /// <summary>
        /// In demo state the key field is emptied so a new key can be typed; in full state the
        /// stored key stays visible.
        /// </summary>
        private void OnLicense()
        {
            if (!DataWrapper.LicenseActive)
            {
                LicenseKey = "";
            }

            LicenceVisible = true;
        }

        private void LicOnUnSubscribe()
        {
            UnSubscribeLicense();
        }

        private void LicOnCancel()
        {
            LicenceVisible = false;
            // Discards any edits by reloading the stored key.
            LicenseKey = Utils.DecryptAndGetLauncherV2Key();
        }

        private void LicOnDemo()
        {
            SetDemoVersion();
            LicenceVisible = false;
        }

        private void LicOnValidate()
        {
            // Submits whatever LicenseKey currently holds; on success SetFullVersion replaces it
            // with the stored key.
            SubscribeLicense(LicenseKey);
        }

        #endregion

        #endregion

    }
}
