/*
 * Prepares the launcher on its splash screen: it checks the stored license online and, when no
 * license is active and one of three demo modules has no program folder, downloads the missing
 * `.dym` archives before launching. Initialize runs ProcessDecisionTree on a worker thread. That
 * method either calls OnLaunchRequested directly or hands off to GetData. GetData chains the
 * downloads one after another through a shared queue, then ExtractData unpacks them into Program
 * Files and CommonApplicationData before the launch is requested. After launch, OnLaunchCompleted
 * fetches the special effects package the same way. The license methods keep LicenseActive,
 * LicenseKey, the encrypted stored key and DataWrapper.LauncherRights in step with each answer
 * from LicenseManager.
 */
using Norbezo.Archive;
using Norbezo.Models;
using Norbezo.Utils;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Rights;
using Bellabex.Modules.SplashScreen.Models;
using Launcher.Core.DataManagers;
using Launcher.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using LicenseManager = Bellabex.LicenseCheck.LicenseManager;

namespace Launcher.Core.ViewModels
{
    public class SplashScreenViewModel : AbstractSplashScreenViewModel
    {
        public static string PackageId = "Launcher";
        /// <summary>
        /// Ends with a backslash, so module names such as "Weather" are appended to it without a
        /// separator.
        /// </summary>
        public static string DefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Bellabex\\";
        // Where the demo content (.dym packages) is downloaded from (setting DemoDownloadUrl).
        private static readonly string DownloadUrl = ConfigurationManager.AppSettings["DemoDownloadUrl"] ?? "http://downloads.vendor.example/";
        /// <summary>
        /// Writes the backing field directly rather than the WelcomeText property; Initialize later
        /// overwrites the text through the property.
        /// </summary>
        public SplashScreenViewModel() : base()
        {
            _welcomeText = "Bonjour";

            ButtonCollection = new ObservableCollection<Bellabex.Modules.SplashScreen.ViewModels.ButtonViewModel>();
            IconSource = "/Launcher.Core;component/Resources/Images/icon.ico";
            BackgroundSource = "/Launcher.Core;component/Resources/Images/SplashScreenLauncher.png";
        }

        /// <summary>
        /// Resets every splash flag and the buttons before each run. It reads the stored key and
        /// tests connectivity on the calling thread, then leaves the decision to a worker task so
        /// the caller is not blocked by the license check or downloads.
        /// </summary>
        public override void Initialize()
        {
            LicenseKey = Bellabex.LicenseCheck.Utils.DecryptAndGetLauncherV2Key(); 
            Connected = Common.CheckInternetConnection();
            KeyNeeded = false;
            DownloadPossible = false;
            IsLoading = false;
            TimerVisible = false;
            ButtonCollection.Clear();
            WelcomeText = "Launcher";
            LicenseStatus = "Nous lançons votre application";
            // ProcessDecisionTree runs off the UI thread, so anything it touches on
            // ButtonCollection goes through the dispatcher, as GetData does.
            Task.Run(ProcessDecisionTree)
                .ContinueWith((_) =>
                              {
                                  WelcomeText = WelcomeText;
                                  Task.Delay(500).ContinueWith((__) =>
                                  {
                                      return;
                                  });
                              });
                
        }

        /// <summary>
        /// Runs after launch and only when the SpecialEffects program folder is absent. It
        /// downloads one archive into the shared temp folder and unpacks it in the completion
        /// handler, using the same app/data layout as ExtractData.
        /// </summary>
        private void DownloadSpecialEffectIfNeeded()
        {
            if (!Directory.Exists(DefaultDirectory + "SpecialEffects"))
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), PackageId);
                // The archive's name and its temp destination are fixed, so a later run overwrites
                // an archive left from an earlier one.
                Tuple<Uri, string> item = new Tuple<Uri, string>(new Uri(DownloadUrl + "specialeffects.dym"), tempFolder + "\\specialeffects.dym");

                using (WebClient client = new WebClient())
                {
                    client.DownloadFileCompleted += (sender, args) =>
                                                    {
                                                        // A failed download leaves an empty or partial file: it is not unpacked.
                                                        if (args.Error == null && File.Exists(tempFolder + "\\specialeffects.dym"))
                                                        {
                                                            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PackageId) + "\\specialeffects");
                                                            GzipManager.ExtractZipFile(tempFolder + "\\specialeffects.dym", tempFolder + "\\specialeffects\\");
                                                            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2");
                                                            Directory.CreateDirectory(DefaultDirectory);

                                                            // A data folder (the tile) that is already there is kept.
                                                            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\SpecialEffects"))
                                                                Directory.Move(tempFolder + "\\specialeffects\\data\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\SpecialEffects");
                                                            // The program part is always moved, while the data
                                                            // part above is moved only when its target is
                                                            // missing.
                                                            Directory.Move(tempFolder + "\\specialeffects\\app\\", DefaultDirectory + "\\SpecialEffects");
                                                        }
                                                    };

                    // The temp folder must exist before DownloadFileAsync writes the archive into
                    // it.
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }
                    client.DownloadFileAsync(item.Item1, item.Item2);
                }
            }
        }
        /// <summary>
        /// Offline, the license is not checked and nothing is downloaded: the launcher starts at
        /// once. Online, downloads happen only when the license is inactive and at least one module
        /// folder is missing. In that case the launch is requested later by GetData's completion
        /// chain, which is why this method returns early.
        /// </summary>
        private void ProcessDecisionTree()
        {
            if (Connected)
            {
                CheckLicense();

                int needed;
                if (!LicenseActive && DataNeeded(out needed))
                {
                    GetData(needed);
                    return;
                }
            }

            OnLaunchRequested();
        }

        /// <summary>
        /// Counts the three module program folders that are missing, so needed ranges from 0 to 3.
        /// GetData relies on this count matching the number of archives it queues, since both test
        /// the same folders.
        /// </summary>
        private bool DataNeeded(out int needed)
        {
            needed = 0;
            if (!Directory.Exists(DefaultDirectory + "Weather"))
                needed++;

            if (!Directory.Exists(DefaultDirectory + "BookReader"))
                needed++;

            if (!Directory.Exists(DefaultDirectory + "ImageViewer"))
                needed++;

            return needed > 0;
        }

        /// <summary>
        /// Queues one download per missing module and starts the first one. Each completion handler
        /// starts the next download from the same queue, and when the queue is empty the handler
        /// unpacks everything and requests the launch.
        /// </summary>
        public void GetData(int needed)
        {
            Queue<Tuple<Uri, string>> itemToDownload = new Queue<Tuple<Uri, string>>();
            if (!Directory.Exists(DefaultDirectory + "Weather"))
            {
                itemToDownload.Enqueue(new Tuple<Uri, string>(new Uri(DownloadUrl + "weather.dym"), Path.Combine(Path.GetTempPath(), PackageId) + "\\weather.dym"));

            }

            if (!Directory.Exists(DefaultDirectory + "BookReader"))
            {
                itemToDownload.Enqueue(new Tuple<Uri, string>(new Uri(DownloadUrl + "bookreader.dym"), Path.Combine(Path.GetTempPath(), PackageId) + "\\bookreader.dym"));

            }

            if (!Directory.Exists(DefaultDirectory + "ImageViewer"))
            {
                itemToDownload.Enqueue(new Tuple<Uri, string>(new Uri(DownloadUrl + "imageviewer.dym"), Path.Combine(Path.GetTempPath(), PackageId) + "\\imageviewer.dym"));
            }

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += (sender, args) =>
                                                  {
                                                      // Spreads the overall progress evenly over the
                                                      // archives. The current one is already dequeued, so
                                                      // with needed = 3 the first file gives p/3, the
                                                      // second (100 + p)/3 and the third (200 + p)/3, with
                                                      // p being that file's own percentage.
                                                      DownloadProgress = ((100 * (needed - itemToDownload.Count - 1)) + args.ProgressPercentage) / needed;
                                                  };

                client.DownloadFileCompleted += (sender, args) =>
                                                {
                                                    // A failed download leaves an empty or partial file (its path is the user state): it is deleted, so it is not unpacked.
                                                    if (args.Error != null)
                                                        File.Delete((string)args.UserState);
                                                    if (itemToDownload.Count > 0)
                                                    {
                                                        Tuple<Uri, string> tempItem = itemToDownload.Dequeue();
                                                        // The destination path is passed again as the user
                                                        // state, so the handler above can find and delete
                                                        // the file if that download fails.
                                                        client.DownloadFileAsync(tempItem.Item1, tempItem.Item2, tempItem.Item2);
                                                    }
                                                    else
                                                    {
                                                        // Stays just under 100 while the archives are
                                                        // unpacked; ExtractData sets it back to 0 when it
                                                        // finishes.
                                                        DownloadProgress = 99;
                                                        // A failed unpacking is logged; the launcher starts with the modules unpacked so
                                                        // far, and the next start downloads those whose program folder is missing.
                                                        Task.Run(ExtractData)
                                                            .ContinueWith((task) =>
                                                            {
                                                                if (task.IsFaulted)
                                                                    LogManager.GetCurrentClassLogger().Error(task.Exception);
                                                                return Task.Run(OnLaunchRequested);
                                                            });
                                                    }
                                                };

                // Created before the first download because WebClient writes the archive straight
                // into this folder.
                if (!Directory.Exists(Path.Combine(Path.GetTempPath(), PackageId)))
                {
                    Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PackageId));
                }

                // Sets the download UI state before the first transfer, so progress events start
                // from 0.
                DownloadProgress = 0;
                DownloadPossible = true;
                IsLoading = true;

                // ButtonCollection is bound to the view and this method runs on a worker thread,
                // so the collection and the status text change on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ButtonCollection.Clear();
                    LicenseStatus = SplashScreenMessage.Update_Download;
                });

                // At least one item is queued here, because ProcessDecisionTree calls GetData only
                // when DataNeeded found a missing folder.
                Tuple<Uri, string> item = itemToDownload.Dequeue();
                client.DownloadFileAsync(item.Item1, item.Item2, item.Item2);
            }
        }

        /// <summary>
        /// Unpacks each archive into a subfolder of the temp folder. It then moves the archive's
        /// data folder to CommonApplicationData\Bellabex\LauncherV2 and its app folder to
        /// DefaultDirectory. Both parent folders are created first, because Directory.Move does not
        /// create the target's parent.
        /// </summary>
        private void ExtractData()
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), PackageId);
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2");
            Directory.CreateDirectory(DefaultDirectory);

            // Only the modules whose program folder is missing are unpacked, as GetData downloads them:
            // an archive left by an earlier start is not. A module's data folder (its tile) that is
            // already there is kept.
            if (File.Exists(tempFolder + "\\weather.dym") && !Directory.Exists(DefaultDirectory + "Weather"))
            {
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PackageId) + "\\weather");
                GzipManager.ExtractZipFile(tempFolder + "\\weather.dym", tempFolder + "\\weather\\");

                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\Weather"))
                    Directory.Move(tempFolder + "\\weather\\data\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\Weather");
                Directory.Move(tempFolder + "\\weather\\app\\", DefaultDirectory + "\\Weather");
            }

            if (File.Exists(tempFolder + "\\bookreader.dym") && !Directory.Exists(DefaultDirectory + "BookReader"))
            {
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PackageId) + "\\bookreader");
                GzipManager.ExtractZipFile(tempFolder + "\\bookreader.dym", tempFolder + "\\bookreader\\");

                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\BookReader"))
                    Directory.Move(tempFolder + "\\bookreader\\data\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\BookReader");
                Directory.Move(tempFolder + "\\bookreader\\app\\", DefaultDirectory + "\\BookReader");
            }

            if (File.Exists(tempFolder + "\\imageviewer.dym") && !Directory.Exists(DefaultDirectory + "ImageViewer"))
            {
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PackageId) + "\\imageviewer");
                GzipManager.ExtractZipFile(tempFolder + "\\imageviewer.dym", tempFolder + "\\imageviewer\\");

                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\ImageViewer"))
                    Directory.Move(tempFolder + "\\imageviewer\\data\\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Bellabex\\LauncherV2\\ImageViewer");
                Directory.Move(tempFolder + "\\imageviewer\\app\\", DefaultDirectory + "\\ImageViewer");
            }

            // Turns off the download UI once unpacking ends. An exception thrown above skips this
            // reset; the caller's continuation logs that exception and still requests the launch.
            DownloadProgress = 0;
            DownloadPossible = false;
            IsLoading = false;
        }

        /// <inheritdoc />

        public override void OnLaunchCompleted()
        {
            // Runs on a worker thread so the special effects download does not hold up the
            // launch-completed call.
            Task.Run(DownloadSpecialEffectIfNeeded);
        }

		/// <inheritdoc />

		public override void SubscribeLicense(string licenseKey)
        {
            // A null answer leaves LicenseActive and LicenseKey as they were, but it is still
            // stored in DataWrapper below.
            LauncherV2Rights rights = LicenseManager.SubscribeTo<LauncherV2Rights>(licenseKey);
            if (rights is null == false)
            {
                LicenseActive = rights.Success;
                if (rights.Success)
                {
                    // The key is saved encrypted together with the program and category limits
                    // from the answer. A failed save only changes the status text, and the license
                    // stays active for this session.
                    if (!Bellabex.LicenseCheck.Utils.SaveAndEncryptLauncherV2Key(licenseKey, rights.RightDetail.ProgramLimit,rights.RightDetail.CategoryLimit))
                    {
                        LicenseStatus = LocalizableStrings.Licence_ErrorEcriture;
                    }
                }
                else
                {
                    // A rejected key is cleared so that it is not shown or reused.
                    LicenseKey = string.Empty;
                }
            }

            DataWrapper.LauncherRights = rights;
        }

		/// <inheritdoc />

		public override void UnSubscribeLicense()
        {            
            // After any non-null answer, the key field is cleared and the license is marked
            // inactive, even when the server reports a failure. A null answer changes nothing, and
            // DataWrapper keeps its previous rights.
            LauncherV2Rights rights = LicenseManager.UnSubscribeTo<LauncherV2Rights>();
            if (rights is null == false)
            {
                if (rights.Success)
                {
                    Bellabex.LicenseCheck.Utils.CheckAndDeleteLauncherV2Key();
                }
                else if (rights.ErrorNumber == 5)
                {
                    // Error number 5 also deletes the stored key, the same as a successful
                    // unsubscribe; other errors leave the stored key in place.
                    Bellabex.LicenseCheck.Utils.CheckAndDeleteLauncherV2Key();
                }
                LicenseKey = string.Empty;
                LicenseActive = false;
                
                DataWrapper.LauncherRights = rights;
            }            
        } 
        
        /// <inheritdoc />

        public override void CheckLicense()
        {
            // Any failed check deletes the stored key and empties LicenseKey, so the next
            // Initialize starts without a key. The answer is always published to DataWrapper for
            // the rest of the launcher.
            LauncherV2Rights rights = LicenseManager.CheckRights<LauncherV2Rights>();

            LicenseActive = rights.Success;
            if (!rights.Success)
            {
                Bellabex.LicenseCheck.Utils.CheckAndDeleteLauncherV2Key();
                LicenseKey = string.Empty;
            }

            DataWrapper.LauncherRights = rights;
        }
    }
}
