/*
 * Runs the startup screen's license and data check as a loop of passes driven by buttons and
 * countdowns. ProcessDecisionTree runs on a thread-pool task. It reads LicenseKey and Connected
 * and then branches: with no key it shows key entry, online it checks rights and then data and ads
 * updates, and offline it looks at the local database. Each branch refills ButtonCollection with
 * handlers that change LicenseKey, _oldKey or Connected and then start a new pass. Bound
 * properties and the button collection are mostly changed through
 * Application.Current.Dispatcher.Invoke, because passes run off the UI thread. A single
 * DispatcherTimer in _currentTimer counts down to an automatic launch, and the update's progress
 * events feed DownloadProgress.
 */
namespace Selrolio
{
    using Bellabex.LicenseCheck;
    using Bellabex.LicenseCheck.Rights;
    using Bellabex.Modules.SplashScreen.Models;
    using Bellabex.Modules.SplashScreen.ViewModels;
    using System.Windows;
    using System.Windows.Threading;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Selrolio.Data.Configuration.Context;
    using Selrolio.Data.Utils;
    using System.ComponentModel;
    using System.Linq;
    using System.IO;
    using Bellabex.Modules.GenericAdmin.UpdateModel;
    using Selrolio.Data.Updates;
    using Selrolio.Data.Updates.UpdateModel;
    using Bellabex.Modules.Ads;
    using Norbezo.Utils;
    using Selrolio.Common.Helpers;
    using Selrolio.Properties;
    using Selrolio.Data.Configuration.Services;
    using Norbezo.Extensions;
    using NLog;
    using System.Data.Entity;
    using LicenseManager = Bellabex.LicenseCheck.LicenseManager;

    public class SplashScreenViewModel : AbstractSplashScreenViewModel
    {
        #region Fields

        /// <summary>
        /// Database file name that the online and offline checks append to the data folder when
        /// they set DataBase's path. ClearDataFolder uses the .sdf extension to spare this file.
        /// </summary>
        private static string _dataBaseName = "Selrolio.sdf";

        /// <summary>
        /// The countdown that is running, or null. StopTimer stops it and nulls it, and every pass
        /// and every button action calls StopTimer first, so a new countdown never runs alongside
        /// an older one.
        /// </summary>
        private DispatcherTimer _currentTimer;

        /// <summary>
        /// The key that was last abandoned: rejected online, changed or unsubscribed. OnApplyKey
        /// refuses to re-apply a key equal to it. UnSubscribeLicense releases it at the license
        /// server and resets it to an empty string. OnLineCheck releases it once a different key
        /// proves active.
        /// </summary>
        private string _oldKey;

        /// <summary>
        /// Created in OnLineCheck and again in OnStartApp. OnStartUpdate uses its Manager and
        /// UpdateModule, so an update can start only after an online check has run on this
        /// instance.
        /// </summary>
        private UpdateWrapper _updateWrapper;

        /// <summary>
        /// The token returned by the last SubscribeLicense call, set on the UI thread together with
        /// LicenseActive.
        /// </summary>
        private string _apiToken;

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new parameters object on every read. It points at the same folder as
        /// DataFolderPath and is handed to UpdateModule.
        /// </summary>
        public SelrolioUpdateParameters UpdateParameters => new SelrolioUpdateParameters(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio\\");

        /// <summary>
        /// The machine-wide data folder, with a trailing separator. Repair empties it completely.
        /// </summary>
        public readonly string DataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio\\";

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Sets the first greeting and the image resource paths. ButtonCollection starts empty, and
        /// every pass clears and refills it.
        /// </summary>
        public SplashScreenViewModel()
        {
            this._welcomeText = "Bonjour";
            this.ButtonCollection = new ObservableCollection<ButtonViewModel>();
            this.IconSource = "/Selrolio.Core;component/Resources/Image/icon.ico";
            this.BackgroundSource = "/Selrolio.Core;component/Resources/Image/SplashScreenRestoMenu.png";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Works on the LicenseKey property; every caller shown passes that same value as the
        /// argument. It subscribes the key for unlimited devices and only then checks its rights,
        /// so the check sees the new subscription. LicenseActive follows the rights check, not the
        /// subscription result. A null key does nothing.
        /// </summary>
        public override void SubscribeLicense(string licenseKey)
        {
            if (this.LicenseKey != null)
            {
                var response = LicenseManager.SubscribeToUnlimitedDevices<RestoMenuRights>(this.LicenseKey);

                var check = LicenseManager.CheckRights<RestoMenuRights>(this.LicenseKey);

                if (response.Success)
                {
                    // Only a successful subscription resets DataDirectory, which resolves
                    // |DataDirectory| in connection strings, and saves the API token for the later
                    // data update checks.
                    AppDomain.CurrentDomain.SetData("DataDirectory", Tools.GetDataDirectory());
                    SettingsService.SaveApiKey(response.ApiToken);
                }

                // SubscribeLicense is usually called from Task.Run in OnApplyKey, so the bound
                // values are set on the UI thread. When the evaluation button calls it, the code
                // is already on that thread and Invoke runs the lambda at once.
                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.LicenseActive = check.Success;
                            this._apiToken = response.ApiToken;
                        });
            }
        }

        /// <summary>
        /// Removes every top-level file in the data folder whose extension is not exactly ".sdf",
        /// and then every subfolder with its contents. For example, a folder holding the database
        /// file, a.log and sub/ ends up with only the database file. Because the extension test is
        /// case-sensitive, a file ending ".SDF" would be deleted.
        /// </summary>
        private void ClearDataFolder()
        {
            #region Dossier principal

            var files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio").Where(f=> Path.GetExtension(f) != ".sdf");

            foreach (string path in files)
            {
                File.Delete(path);
            }

            var folders = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio");
            foreach (string folder in folders)
            {
                Directory.Delete(folder, true);
            }
            #endregion
        }

        /// <summary>
        /// Does nothing unless an old key is recorded. Otherwise it releases that key at the
        /// license server and then recomputes LicenseActive from the current key's rights, or sets
        /// it to false when there is no current key.
        /// </summary>
        public override void UnSubscribeLicense()
        {
            if (this._oldKey != null)
            {
                LicenseManager.UnSubscribeTo<RestoMenuRights>(this._oldKey);
                // Reset to an empty string, so that OnLineCheck's IsNullOrEmpty test sees no
                // pending old key on the next pass.
                this._oldKey = string.Empty;

                if (this.LicenseKey != null)
                {
                    var response = LicenseManager.CheckRights<RestoMenuRights>(this.LicenseKey);
                    Application.Current.Dispatcher.Invoke(() => { return this.LicenseActive = response.Success; });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { return this.LicenseActive = false; });
                }
            }
        }

        /// <summary>
        /// A negative ErrorNumber is treated as an unreachable server. Connected becomes false and
        /// LicenseActive keeps its earlier value, and ProcessDecisionTree reads Connected again to
        /// switch to the offline check. Any other response sets LicenseActive from Success.
        /// </summary>
        public override void CheckLicense()
        {

            var response = LicenseManager.CheckRights<RestoMenuRights>(this.LicenseKey);

            if (response.ErrorNumber < 0)
            {
                this.Connected = false;
                return;
            }

            Application.Current.Dispatcher.Invoke(() => { this.LicenseActive = response.Success; });
        }

        public override void Initialize()
        {
            // Loads the stored key and tests connectivity once, before the first pass. Later
            // passes rely on the handlers to refresh both.
            this.LicenseKey = this.GetKey();
            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();

            if (!this.Connected)
            {
                Application.Current.Dispatcher.Invoke(() => { return this.LicenseStatus = Resources.Connection_Failed; });
            }

            // The first pass runs on the thread pool. It returns once its buttons or timers are in
            // place, so the continuation runs after the first screen is built, not after launch.
            Task.Run(this.ProcessDecisionTree)
                .ContinueWith(
                    c =>
                        {
                            this.WelcomeText = this.WelcomeText;
                            // The greeting switches 500 ms after the first pass has finished.
                            Task.Delay(500).ContinueWith(e => this.WelcomeText = "Selrolio");
                        });
        }

        /// <summary>
        /// One pass of the decision flow. It stops any countdown and clears the buttons first, so
        /// buttons never pile up across passes. With no key it offers key entry. When connected it
        /// runs CheckLicense and then OnLineCheck, or OffLineCheck if the check reported no
        /// connection. When offline it goes straight to OffLineCheck.
        /// </summary>
        private void ProcessDecisionTree()
        {
            this.StopTimer();

            Application.Current.Dispatcher.Invoke(
                () =>
                    {
                        this.ButtonCollection.Clear();
                        this.DownloadPossible = false;
                    });

            // A null or empty key, for example on first install or after a change or unsubscribe,
            // leads to the key-entry screen.
            if (string.IsNullOrEmpty(this.LicenseKey))
            {
                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.DownloadPossible = false;
                            this.KeyNeeded = true;
                        });
                this.LicenseStatus = Resources.Key_Needed;

                // pas de cle actuellement applicable -> demande clé
                if (!this.Connected)
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                            {
                                // Vérifier la connexion
                                this.LicenseStatus = Resources.Connection_Failed;

                                // Inserted at index 0 so the retry button comes first. Its handler
                                // runs on the UI thread and pushes the pass to the thread pool,
                                // because a pass blocks on network calls and dispatcher round
                                // trips.
                                this.ButtonCollection.Insert(
                                    0,
                                    new ButtonViewModel(
                                        () =>
                                            {
                                                this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                                Task.Run(this.ProcessDecisionTree);
                                            },
                                        "Vérifier la connexion"));
                            });
                }
                else
                {
                    // On connecte la clé et réessaye
                    Application.Current.Dispatcher.Invoke(
                        () =>
                            {
                                // Appliquer la clé
                                this.ButtonCollection.Add(new ButtonViewModel(this.OnApplyKey, "Appliquer la clé"));

                                // Version évaluation
                                this.ButtonCollection.Add(new ButtonViewModel(
                                                              () =>
                                                                  {
                                                                      // The evaluation button sets a fixed key and
                                                                      // subscribes it synchronously on the UI thread,
                                                                      // without OnApplyKey's comparison against _oldKey.
                                                                      // It then starts a fresh pass with connectivity
                                                                      // rechecked.
                                                                      this.LicenseKey = "EVALUATION-LICENSE-KEY";
                                                                      this.SubscribeLicense(this.LicenseKey);
                                                                      Task.Run(
                                                                          () =>
                                                                              {
                                                                                  this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                                                                  this.ProcessDecisionTree();
                                                                              });
                                                                  },
                                                              "Version d'évaluation"));

                                // Annuler (visible uniquement si une clé active)
                                if (!string.IsNullOrEmpty(this.GetKey()))
                                {
                                    // The Cancel button is built only when settings hold a key at
                                    // the moment the buttons are built. It restores that stored
                                    // key, dropping whatever was typed, and starts a new pass.
                                    this.ButtonCollection.Add(
                                        new ButtonViewModel(
                                            () =>
                                                {
                                                    this.LicenseKey = this.GetKey();
                                                    Task.Run(
                                                        () =>
                                                            {
                                                                this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                                                this.ProcessDecisionTree();
                                                            });
                                                },
                                            "Annuler"));
                                }
                            });
                }
                
                // The key-entry pass ends here. Only one of its buttons starts the next pass.
                return;
            }

            // A key is present, so key entry is hidden before the key is checked.
            Application.Current.Dispatcher.Invoke(() => { this.KeyNeeded = false; });

            if (this.Connected)
            {
                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.LicenseStatus = Resources.Key_Check;
                            this.IsLoading = true;
                        });

                // CheckLicense may set Connected to false, so Connected is tested again
                // afterwards. For example, if the start-up test succeeded but the server returned
                // a negative error, the pass continues with OffLineCheck.
                this.CheckLicense();

                if (!this.Connected)
                {
                    LogManager.GetCurrentClassLogger().Info("Check retourne erreur");
                    this.OffLineCheck();
                }
                else
                {
                    this.OnLineCheck();
                }
            }
            else
            {
                this.OffLineCheck();
            }
        }

        /// <summary>
        /// Runs after CheckLicense with Connected still true. When the license is active it points
        /// the database at the data folder, checks data and ads updates, and chooses buttons by two
        /// facts: whether updates exist and whether the local database is initialized. When the
        /// license is not active it drops the key, deletes that key's subfolder, reloads the stored
        /// key and starts a new pass.
        /// </summary>
        private void OnLineCheck()
        {
            Application.Current.Dispatcher.Invoke(() => { return this.IsLoading = false; });

            if (this.LicenseActive)
            {
                // Annuler ancienne clé active
                if (!string.IsNullOrEmpty(this._oldKey))
                {
                    // An old key is released only when it differs from the active one, so
                    // re-applying the same key keeps its subscription.
                    if (_oldKey != LicenseKey)
                    {
                        this.UnSubscribeLicense();
                    }
                }


                this.LicenseStatus = Resources.Key_Valid;

                // The database path and DataDirectory have to be set before
                // ProductService().IsInitialized() and the update calls below use the database.
                DataBase.SetPath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                 + "\\Bellabex\\Selrolio\\"
                                 + _dataBaseName);

                AppDomain.CurrentDomain.SetData("DataDirectory", Tools.GetDataDirectory());

                // Vérifier les updates Data + Ads
                this._updateWrapper = new UpdateWrapper();


                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.LicenseStatus = Resources.Data_Check;
                            this.IsLoading = true;
                        });

                // The data check uses the stored timestamp and API key, while the ads check uses
                // the ads timestamp and the license key. Updates in either one lead to the update
                // branch.
                var response = this._updateWrapper.CheckUpdate(this._updateWrapper.RestClient, SettingsService.GetTimestamp(), SettingsService.GetApiKey());
                var responseAds = AdsWrapper.CheckUpdateAds(SettingsService.GetPubTimestamp(), this.LicenseKey);

                if (response.HasUpdates || responseAds.HasUpdates)
                {
                    Application.Current.Dispatcher.Invoke(() => { this.IsLoading = false; });
                    // Base existante
                    if (new ProductService().IsInitialized())
                    {
                        this.LicenseStatus = Resources.Update_Available;

                        // Existing data plus updates offers a choice with a 30-second countdown to
                        // launch without updating. The two inserts at index 0 and the two appends
                        // give the order: update, launch, change key, unsubscribe.
                        Application.Current.Dispatcher.Invoke(
                            () =>
                                {
                                    // Timer 30 sec - > lancer
                                    this.StartTimer(30, this.OnStartApp);

                                    // Lancer l'application
                                    this.ButtonCollection.Insert(0, new ButtonViewModel(this.OnStartApp, "Lancer l'application"));

                                    // Mettre à jour
                                    this.ButtonCollection.Insert(0, new ButtonViewModel(this.OnStartUpdate, "Mettre à jour"));

                                    // Changer clé
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnChangeKey, "Changer la clé"));

                                    // Unsubscribe
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnUnsubscribe, "Désinscrire la clé"));
                                });
                    }
                    else
                    {
                        // Sinon update directement
                        this.LicenseStatus = Resources.Update_Needed;
                        // With updates available and no initialized database there is nothing to
                        // launch, so the download starts at once on this background thread.
                        this.OnStartUpdate();
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { return this.DownloadPossible = false; });

                    // rien à update
                    if (new ProductService().IsInitialized())
                    {
                        // No updates and an initialized database means the app is ready. A
                        // 10-second countdown then launches it automatically.
                        this.LicenseStatus = Resources.App_Ready;

                        // timer 10 sec
                        Application.Current.Dispatcher.Invoke(
                            () =>
                                {
                                    this.IsLoading = false;

                                    // The countdown calls OnLaunchRequested directly, while the
                                    // launch button goes through OnStartApp, which also runs the
                                    // service Init calls and creates a new UpdateWrapper.
                                    this.StartTimer(
                                        10,
                                        () =>
                                            {
                                                Application.Current.Dispatcher.Invoke(this.OnLaunchRequested);
                                            });


                                    // Boutton : Lancer l'application
                                    this.ButtonCollection.Insert(0, new ButtonViewModel(this.OnStartApp, "Lancer l'application"));

                                    // Boutton : Changer de clé
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnChangeKey, "Changer la clé"));

                                    // Boutton : unsubscribe
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnUnsubscribe, "Désinscrire la clé"));
                                });
                    }
                    else
                    {
                        // No updates and an empty database leave nothing to launch, so only retry,
                        // change key and unsubscribe are offered.
                        this.LicenseStatus = Resources.Data_Empty;

                        Application.Current.Dispatcher.Invoke(
                            () =>
                                {
                                    this.IsLoading = false;
                                    // Boutton : verifier connexion
                                    this.ButtonCollection.Insert(
                                        0,
                                        new ButtonViewModel(
                                            () =>
                                                {
                                                    this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                                    Task.Run(this.ProcessDecisionTree);
                                                },
                                            "Vérifier la connexion"));

                                    // Boutton : Changer de clé
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnChangeKey, "Changer la clé"));

                                    // Boutton : unsubscribe
                                    this.ButtonCollection.Add(new ButtonViewModel(this.OnUnsubscribe, "Désinscrire la clé"));
                                });
                    }
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => { return this.DownloadPossible = false; });

                // trigger reactivation & changement de clé
                this.LicenseStatus = Resources.Key_Invalid;
                // The rejected key is kept in _oldKey. This stops OnApplyKey from accepting it
                // again unchanged and lets a later UnSubscribeLicense release it.
                this._oldKey = this.LicenseKey;
                this.LicenseKey = string.Empty;

                try
                {
                    // Suppression directory
                    LogManager.GetCurrentClassLogger().Info("Suppression de la clé OnLine");
                    // Deletes a subfolder named after the rejected key, if there is one. Any
                    // failure is only logged, so the flow still reloads the key and starts a new
                    // pass.
                    if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio\\" + this._oldKey))
                    {
                        Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\Selrolio\\" + this._oldKey, true);
                    }
                }
                catch(Exception e)
                {
                    LogManager.GetCurrentClassLogger().Info("Suppression de la clé " + e);
                }

                // Reloads the key from settings and starts a new pass. If the stored key is empty,
                // that pass shows key entry.
                this.LicenseKey = this.GetKey();
                this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                Task.Run(this.ProcessDecisionTree);
            }
        }

        /// <summary>
        /// Stops the countdown and, when the old and current keys differ, clears the data folder
        /// apart from .sdf files on a background task. It then records the current key as old,
        /// empties LicenseKey and deletes the database. Finally it releases the old key and starts
        /// a new pass, which shows key entry because LicenseKey is now empty.
        /// </summary>
        private void OnUnsubscribe()
        {
            this.StopTimer();
            if (_oldKey != LicenseKey)
            {
                // Runs alongside the database deletion below. ClearDataFolder skips .sdf files, so
                // the two do not act on the same file.
                Task.Run(() => { ClearDataFolder(); });
            }
            
            this._oldKey = this.LicenseKey;
            this.LicenseKey = string.Empty;

            // The context from DataBase.CurrentDataBase is disposed when the block ends.
            // Database.Delete removes the whole database that the context points to.
            using (var context = DataBase.CurrentDataBase)
            {
                context.Database.Delete();

                var setting = context.Settings.FirstOrDefault();
            }

            
            // _oldKey now holds the key just abandoned, so UnSubscribeLicense releases it. Because
            // LicenseKey is empty, LicenseActive becomes false.
            this.UnSubscribeLicense();
            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
            Task.Run(this.ProcessDecisionTree);
        }

        /// <summary>
        /// Moves the current key into _oldKey without releasing it and empties LicenseKey, so the
        /// next pass shows key entry. There the Cancel button can restore the stored key. If a
        /// different key later proves active, OnLineCheck releases the old one.
        /// </summary>
        private void OnChangeKey()
        {
            this.StopTimer();
            this._oldKey = this.LicenseKey;
            this.LicenseKey = string.Empty;
            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
            Task.Run(this.ProcessDecisionTree);
        }

        /// <summary>
        /// Used when there is no connection or the license check reported a negative error. It
        /// points the database at the data folder. With an initialized database it treats the
        /// license as active and offers launch, with a 30-second countdown, ahead of retry, because
        /// the launch button is inserted at index 0 after the retry button. Without an initialized
        /// database it offers only retry.
        /// </summary>
        private void OffLineCheck()
        {
            Application.Current.Dispatcher.Invoke(() => { return this.DownloadPossible = false; });
            DataBase.SetPath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                             + "\\Bellabex\\Selrolio\\"
                             + _dataBaseName);

            if (new ProductService().IsInitialized())
            {
                this.LicenseStatus = Resources.App_ConnectionFailed;
                // Local data is taken as enough to run, without a license verdict from the server.
                this.LicenseActive = true;

                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.IsLoading = false;
                            this.StartTimer(30, this.OnStartApp);
                            this.ButtonCollection.Insert(
                                0,
                                new ButtonViewModel(
                                    () =>
                                        {
                                            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                            Task.Run(this.ProcessDecisionTree);
                                        },
                                    "Vérifier la connexion"));
                            this.ButtonCollection.Insert(0, new ButtonViewModel(this.OnStartApp, "Lancer l'application"));
                        });
            }
            else
            {
                this.LicenseStatus = Resources.Data_Empty_ConnectionFailed;

                Application.Current.Dispatcher.Invoke(
                    () =>
                        {
                            this.IsLoading = false;
                            this.ButtonCollection.Insert(
                                0,
                                new ButtonViewModel(
                                    () =>
                                        {
                                            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();
                                            Task.Run(this.ProcessDecisionTree);
                                        },
                                    "Vérifier la connexion"));
                        });
            }
        }

        /// <summary>
        /// Does nothing unless the typed key is non-empty and differs from the last abandoned key.
        /// Otherwise it stops the countdown, rechecks connectivity and subscribes on the thread
        /// pool. Whatever the outcome, including an exception, the continuation starts a new pass.
        /// The two branches differ only in the status text they show.
        /// </summary>
        private void OnApplyKey()
        {
            if (!this.LicenseKey.IsNullOrEmpty() && this.LicenseKey != this._oldKey)
            {
                this.StopTimer();
                this.Connected = Norbezo.Utils.Common.CheckInternetConnection();

                if (!this.Connected)
                {
                    this.LicenseStatus = Resources.Connection_Failed;
                    Task.Run(() => { this.SubscribeLicense(this.LicenseKey); })
                        .ContinueWith(c => { Task.Run(this.ProcessDecisionTree); });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                            {
                                this.LicenseStatus = Resources.Key_Subscribe;
                                this.IsLoading = true;
                            });
                    Task.Run(() => { this.SubscribeLicense(this.LicenseKey); })
                        .ContinueWith(c => { Task.Run(this.ProcessDecisionTree); });
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly: with no countdown running it does nothing. Otherwise it stops
        /// the countdown, hides it and forgets it.
        /// </summary>
        private void StopTimer()
        {
            if (this._currentTimer != null)
            {
                this._currentTimer.Stop();

                this.TimerVisible = false;
                this._currentTimer = null;
            }
        }

        /// <summary>
        /// Reads the key stored in settings, which can differ from the LicenseKey currently typed
        /// or in use.
        /// </summary>
        private string GetKey()
        {
            return SettingsService.GetKey();
        }

        /// <summary>
        /// Counts down in one-second ticks on the dispatcher thread, starting TimerValue at
        /// duration. When it reaches zero it runs the action and then stops. For example, duration
        /// 10 runs the action on the tenth tick, about ten seconds later. Callers pass 10 or 30,
        /// and the running countdown is stored so StopTimer can cancel it.
        /// </summary>
        private void StartTimer(int duration, Action action)
        {
            DispatcherTimer timer = new DispatcherTimer
                                        {
                                            Interval = new TimeSpan(0, 0, 0, 1)
                                        };
            this.TimerValue = duration;
            this.TimerVisible = true;

            timer.Tick += (sender, args) =>
            {
                this.TimerValue--;

                if (this.TimerValue == 0)
                {
                    // The action runs before StopTimer. If the action stops the timer itself, as
                    // OnStartApp does, the second call finds no timer and returns.
                    action.Invoke();
                    this.StopTimer();
                }
            };

            this._currentTimer = timer;
            timer.Start();
        }

        // Start app SplashScreen
        private void OnStartApp()
        {
            // Launch path used by the buttons and the 30-second countdowns. It stops the
            // countdown, initializes the category, product, menu and settings services on the
            // calling thread, and then requests the launch on the UI thread while showing loading.
            // A fresh UpdateWrapper replaces the one from the online check.
            Console.WriteLine("AppStarted !");
            this.StopTimer();

            CategoryService.Init();
            ProductService.Init();
            MenuService.Init();
            SettingsService.Init();

            Application.Current.Dispatcher.Invoke(
                () =>
                    {
                        this.OnLaunchRequested();
                        this.IsLoading = true;
                    });
            
            this._updateWrapper = new UpdateWrapper();
        }

        public override void OnLaunchCompleted()
        {
        }

        
        /// <summary>
        /// Needs the _updateWrapper created by OnLineCheck. It rechecks connectivity and, if
        /// offline, starts a new pass instead. Otherwise it clears the buttons, shows the progress
        /// bar and runs UpdateModule on a task. An exception, a cancellation or an UpdateDataError
        /// status leads to the repair screen. Success launches the app if the database is
        /// initialized, and starts a new pass if it is not.
        /// </summary>
        private void OnStartUpdate()
        {
            this.LicenseStatus = Resources.Update_Download;

            this.StopTimer();
            this.Connected = Norbezo.Utils.Common.CheckInternetConnection();

            if (!this.Connected)
            {
                this.LicenseStatus = Resources.Connection_Failed;
                Task.Run(this.ProcessDecisionTree);
                return;
            }

            Application.Current.Dispatcher.Invoke(
                () =>
                    {
                        // Reset les boutons
                        this.ButtonCollection.Clear();
                        // Loading
                        this.IsLoading = true;
                        // Visibilité barre telechargement
                        this.DownloadPossible = true;
                    });

            // Handle de la progression
            this._updateWrapper.Manager.ProgressChanged += this.ProgressHandler;
            // The task is created unstarted; task.Start() at the end runs it only after the
            // continuation is attached.
            var task = new Task(
                () =>
                    {
                        try
                        {
                            // Check update sur data base
                            _updateWrapper.UpdateModule(this.UpdateParameters, this.LicenseKey, SettingsService.GetApiKey());
                        }
                        catch (Exception)
                        {
                            // Shows the repair screen and rethrows, so the task ends faulted and
                            // the continuation also takes its failure branch. That branch rebuilds
                            // the same screen and detaches the progress handler.
                            Application.Current.Dispatcher.Invoke(
                                () =>
                                    {
                                        this.LicenseStatus = Resources.Update_Failed;
                                        this.ButtonCollection.Clear();
                                        this.IsLoading = false;
                                        this.DownloadPossible = false;

                                        this.ButtonCollection.Add(new ButtonViewModel(this.Repair, "Tenter une réparation"));
                                    });

                            // Tâche en échec : la suite garde l'écran de réparation
                            throw;
                        }
                    });

            task.ContinueWith(
                c =>
                    {
                        // UpdateDataError covers an update that returned without throwing but left
                        // the manager in a data error state.
                        if (task.IsFaulted || task.IsCanceled || this._updateWrapper.Manager.UpdateStatus == EUpdateStatus.UpdateDataError)
                        {
                            Application.Current.Dispatcher.Invoke(
                                () =>
                                    {
                                        this.LicenseStatus = Resources.Update_Failed;
                                        this.ButtonCollection.Clear();
                                        this.IsLoading = false;
                                        this.DownloadPossible = false;


                                        this.ButtonCollection.Add(new ButtonViewModel(this.Repair, "Tenter une réparation"));
                                    });
                            this._updateWrapper.Manager.ProgressChanged -= this.ProgressHandler;
                            return;
                        }
                        else
                        {
                            // After a successful update, a database that holds data is launched
                            // directly. Otherwise a new pass rebuilds the buttons.
                            if (new ProductService().IsInitialized())
                            {
                                Application.Current.Dispatcher.Invoke(this.OnLaunchRequested);
                            }
                            else
                            {
                                // Retour 1er check pour Boutons
                                Task.Run(this.ProcessDecisionTree);
                            }
                        }

                        // Detached on both outcomes so that a later update on the same manager
                        // does not report progress twice.
                        this._updateWrapper.Manager.ProgressChanged -= this.ProgressHandler;

                        // Affichage base telechargée
                        Application.Current.Dispatcher.Invoke(
                            () =>
                                {
                                    this.IsLoading = false;
                                    this.DownloadPossible = false;
                                });
                    });

            task.Start();
        }

        /// <summary>
        /// Deletes the database and then every file, .sdf included, and every subfolder in
        /// DataFolderPath, so it removes more than ClearDataFolder. It then runs a new pass
        /// directly on the thread that invoked the button, rather than through Task.Run.
        /// </summary>
        private void Repair()
        {
            // Vider la base
            using (var dbContext = DataBase.CurrentDataBase)
            {
                dbContext.Database.Delete();
            }
            
            // Vider le dossier
            var directory = new DirectoryInfo(this.DataFolderPath);
            foreach (FileInfo file in directory.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
            
            // Redémarrer la procedure
            this.ProcessDecisionTree();
        }

        /// <summary>
        /// Copies the manager's percentage into DownloadProgress on the UI thread, and skips the
        /// update when there is no current Application.
        /// </summary>
        private void ProgressHandler(object sender, ProgressChangedEventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(() => { this.DownloadProgress = e.ProgressPercentage; });
            }
        }
        #endregion
    }
}
