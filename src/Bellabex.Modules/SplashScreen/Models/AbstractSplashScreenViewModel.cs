/*
 * Holds the bindable state of a splash screen: license status, key and activity, connection and
 * download flags, loading and countdown values, branding image sources and a collection of
 * buttons. Each property setter stores the value and raises PropertyChanged under the property's
 * own name. Concrete subclasses supply the license workflow, initialization and launch completion
 * through the abstract methods. They call OnLaunchRequested to tell the host to replace the splash
 * screen with the main window.
 */
#region

using System;
using System.Collections.ObjectModel;
using Norbezo.ViewModels;
using Bellabex.LicenseCheck.Models;
using Bellabex.Modules.SplashScreen.ViewModels;

#endregion

namespace Bellabex.Modules.SplashScreen.Models
{
    public abstract class AbstractSplashScreenViewModel : BaseViewModel, ISplashScreenViewModel, ILicenseManagement
    {
        #region Fields

        /// <summary>
        /// Every backing field starts at its type default (null, false or 0) until a subclass or
        /// binding assigns it; no property validates or clamps the values it stores.
        /// </summary>
        private string _licenseStatus;
        private string _licenseKey;
        private bool _licenseActive;
        private bool _downloadPossible;
        private bool _connected;
        private bool _keyNeeded;
        private bool _isLoading;
        private bool _timerVisible;
        private int _timerValue;
        private int _downloadProgress;
        private ObservableCollection<ButtonViewModel> _buttonCollection;
        private string _iconSource;
        private string _backgroundSource;

        #endregion

        #region EventHandling

        /// <summary>
        ///     Raised when the main application should be launched.
        ///     An app should subscribe to this event in order to hide the splash screen
        ///     and launch the main application window.
        /// </summary>
        public event EventHandler LaunchRequested;

        /// <summary>
        /// With no subscribers nothing happens; otherwise each handler receives this view model as
        /// sender and an empty EventArgs.
        /// </summary>
        protected virtual void OnLaunchRequested()
        {
            // The event is read once into a local so that the null check and the call use the same
            // delegate list, even if subscribers change in between.
            var handler = LaunchRequested;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        #endregion

        #region Public Properties

        public string LicenseStatus
        {
            get
            {
                return _licenseStatus;
            }

            set
            {
                _licenseStatus = value;
                // The setter does not compare old and new values, so every assignment, even of the
                // same string, notifies bindings. Each setter passes its name as a literal string,
                // which must be edited by hand if the property is renamed, or bindings stop
                // updating.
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

        public bool LicenseActive
        {
            get
            {
                return _licenseActive;
            }

            set
            {
                _licenseActive = value;
                OnPropertyChanged("LicenseActive");
            }
        }

        public bool DownloadPossible
        {
            get
            {
                return _downloadPossible;
            }

            set
            {
                _downloadPossible = value;
                OnPropertyChanged("DownloadPossible");
            }
        }

        public bool Connected
        {
            get
            {
                return _connected;
            }

            set
            {
                _connected = value;
                OnPropertyChanged("Connected");
            }
        }

        public bool KeyNeeded
        {
            get
            {
                return _keyNeeded;
            }

            set
            {
                _keyNeeded = value;
                OnPropertyChanged("KeyNeeded");
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public bool TimerVisible
        {
            get
            {
                return _timerVisible;
            }

            set
            {
                _timerVisible = value;
                OnPropertyChanged("TimerVisible");
            }
        }

        /// <summary>
        /// Any int is accepted, including negatives; counting the timer up or down is left to the
        /// subclass that writes it.
        /// </summary>
        public int TimerValue
        {
            get
            {
                return _timerValue;
            }

            set
            {
                _timerValue = value;
                OnPropertyChanged("TimerValue");
            }
        }

        /// <summary>
        /// There is no clamping, so the writer must keep the value within whatever range the bound
        /// progress control expects.
        /// </summary>
        public int DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }

            set
            {
                _downloadProgress = value;
                OnPropertyChanged("DownloadProgress");
            }
        }

        /// <summary>
        /// Because the field is protected, a subclass can assign it directly; that path raises no
        /// PropertyChanged, so only writes through WelcomeText refresh the view.
        /// </summary>
        protected string _welcomeText;
        public string WelcomeText
        {
            get
            {
                return _welcomeText;
            }

            set
            {
                _welcomeText = value;
                OnPropertyChanged("WelcomeText");
            }
        }

        public string IconSource
        {
            get
            {
                return _iconSource;
            }

            set
            {
                _iconSource = value;
                OnPropertyChanged("IconSource");
            }
        }

        public string BackgroundSource
        {
            get
            {
                return _backgroundSource;
            }

            set
            {
                _backgroundSource = value;
                OnPropertyChanged("BackgroundSource");
            }
        }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged here. Adding or removing items in
        /// the current collection is reported by ObservableCollection's own CollectionChanged
        /// instead. The property stays null until something assigns it.
        /// </summary>
        public ObservableCollection<ButtonViewModel> ButtonCollection
        {
            get
            {
                return _buttonCollection;
            }

            set
            {
                _buttonCollection = value;
                OnPropertyChanged("ButtonCollection");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// None of these abstract members is called anywhere in this class, so the order in which
        /// subscribe, check, initialize and launch-completed run is fixed by the subclass or the
        /// host.
        /// </summary>
        public abstract void SubscribeLicense(string licenseKey);

        public abstract void UnSubscribeLicense();

        public abstract void CheckLicense();

        public abstract void Initialize();

        public abstract void OnLaunchCompleted();

        #endregion
    }
}
