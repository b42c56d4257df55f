/*
 * Keeps an installed desktop app current through Squirrel. It builds a per-package update feed
 * URL, asks an UpdateManager whether releases are pending, applies them with progress reporting,
 * and then recreates shortcuts to the new version's executable. AutoUpdate handles an app whose
 * local name equals its package id, and AutoUpdateDeclinationApp lets the feed name and the local
 * app name differ. The static UpdateServer, read from configuration, is the fallback feed base for
 * every method that takes an optional URL. The two IsInstalled methods only inspect the folder
 * layout under Program Files (x86) and report a root directory through their out parameter.
 */
using System;
using System.Linq;
using Squirrel;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using NLog;
using Squirrel.Shell;
using NuGet;

using System.Configuration;

namespace Norbezo.Utils
{
    public class AutoUpdaterUtils
    {
        /// <summary>
        /// Read from configuration when the class is first used. If the UpdateURL setting is absent
        /// this is null, and concatenating null with a package id gives just the package id as the
        /// feed URL.
        /// </summary>
        public static string UpdateServer = ConfigurationManager.AppSettings["UpdateURL"];
        // on fait ce traitement dans le cas de la declination
        public static async Task AutoUpdate(string packageId,
            string rootDirectory = null,
            string updateUrl = null,
            Action<int> progressAction = null,
            Action completedAction = null,
            ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {
            // Passes packageId twice, so the feed name and the local app name are the same.
            await AutoUpdateDeclinationApp(packageId, packageId , rootDirectory, updateUrl, progressAction, completedAction, additionnalShortcut);

        }

        /// <summary>
        /// packageId selects the feed folder on the server. localPackage names the installed app
        /// for UpdateManager and is also the text searched for in the executable name when
        /// shortcuts are rebuilt.
        /// </summary>
        public static async Task AutoUpdateDeclinationApp(string packageId, string localPackage,
            string rootDirectory = null,
            string updateUrl = null,
            Action<int> progressAction = null,
            Action completedAction = null,
            ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {

            // This check runs outside both try blocks, so a failure while checking reaches the
            // caller. A false result returns before any download, and completedAction is not
            // called.
            var hasUpdate = await CheckUpdate(packageId, rootDirectory, updateUrl, localPackage);
            Console.WriteLine("hasUpdate");
            Console.WriteLine(hasUpdate);
            if (!hasUpdate)
            {
                Console.WriteLine("Pas de mise a jour");
                return;
            }
                


            LogManager.GetCurrentClassLogger().Info("updateserver " + UpdateServer);
            // Same URL rule as CheckUpdate and UninstallPackage: a base of "srv/" or "srv" with
            // packageId "App" both give "srv/App". With no URL, the configured UpdateServer is
            // prefixed directly with no separator added.
            if (string.IsNullOrEmpty(updateUrl))
            {
                updateUrl = UpdateServer + packageId;
            }
            else
            {
                if (updateUrl.EndsWith("/"))
                {
                    updateUrl += packageId;
                }
                else
                {
                    updateUrl = updateUrl + "/" + packageId;
                }
                
            }


            // Replaced with a no-op so the download callback below can call it without a null
            // check.
            progressAction = progressAction ??
            (progess => { });
            try
            {
                // Disposed at the end of the block, after the shortcut step that reads its
                // RootAppDirectory.
                using (var updateMgr = new UpdateManager(updateUrl, localPackage, rootDirectory))
                {
                    try
                    {
                        Console.WriteLine(rootDirectory);
                        var txtSystemMessages = new StringBuilder();

                        txtSystemMessages.AppendLine("Downloading updates.");
                        // Each progress value is traced with the local package name and then
                        // forwarded to the caller's callback.
                        var releasesApplied = await updateMgr.UpdateApp(progess =>
                        {
                            System.Diagnostics.Trace.WriteLine($"{localPackage} - Download progress: {progess}");
                            progressAction(progess);
                        });
                        Console.WriteLine("fin releases?");
                        // A null result still counts as completion, so completedAction runs in
                        // both branches. Only the other branch logs the collected messages.
                        if (releasesApplied == null)
                        {
                            Console.WriteLine("releases== null");
                            txtSystemMessages.AppendLine("No updates were found.");
                            if(completedAction!= null )
                            {
                                completedAction();
                            }
                        }
                        else
                        {
                            Console.WriteLine("releases différent null");
                            txtSystemMessages.AppendLine($"Version {releasesApplied.Version} was installed.");
                            txtSystemMessages.AppendLine("Update completed...");
                            // Shortcuts are rebuilt in a continuation after a 300 ms pause.
                            // Awaiting the continuation means an exception thrown inside it
                            // surfaces here and is handled by the catches below, and
                            // completedAction runs only after the shortcuts are written.
                            await Task.Delay(300).ContinueWith(task =>
                            {
                                CreateAppDataShortCut(updateMgr.RootAppDirectory, releasesApplied.Version, localPackage, additionnalShortcut);
                            });
                            

                            if (completedAction != null)
                            {
                                completedAction();
                            }
                            LogManager.GetCurrentClassLogger().Info(txtSystemMessages);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Console.WriteLine("exception 1: " + ex);
                        LogManager.GetCurrentClassLogger().Error(ex.Message);
                        // The rethrow is caught by the outer catch, which logs the error a second
                        // time, so the caller still sees the task complete normally.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("exception 2: " + ex);
                        // Other failures are logged and swallowed. completedAction is skipped if
                        // the failure happens before it is reached.
                        LogManager.GetCurrentClassLogger().Error(ex.Message);
                    }
                }  
            }
            catch (Exception e)
            {
                Console.WriteLine("exception 3: " + e);
                LogManager.GetCurrentClassLogger().Error(e.Message);
            }
            Console.WriteLine("fin");
        }

        /// <summary>
        /// Looks in the version folder for the executable; for example, rootAppDirectory C:\R and
        /// version 1.2.0 give C:\R\app-1.2.0. It takes the first .exe whose file name contains
        /// packageId, always writes a shortcut in the root folder, and adds desktop and start-menu
        /// shortcuts depending on the flags.
        /// </summary>
        public static void CreateAppDataShortCut(string rootAppDirectory, SemanticVersion version, string packageId, ShortcutLocation additionnalShortcut = ShortcutLocation.AppRoot)
        {

            Console.WriteLine("rootAppDirectory + version");
            Console.WriteLine(rootAppDirectory + @"\app-" + version);
            Console.WriteLine(packageId);
            // When several executables match, enumeration order decides which one is picked.
            var exe = Directory.GetFiles(rootAppDirectory + @"\app-" + version).FirstOrDefault(f => Path.GetExtension(f) == ".exe" && Path.GetFileName(f).Contains( packageId));
            Console.WriteLine("exe");
            Console.WriteLine(exe);
            var exePath = exe;
            CreateShortCut(rootAppDirectory + @"\" + packageId + ".lnk", exePath);
            // HasFlag tests individual bits, so a combined ShortcutLocation value can create both
            // extra shortcuts. AppRoot alone creates only the root shortcut.
            if (additionnalShortcut.HasFlag(ShortcutLocation.Desktop))
            {
                CreateShortCut(new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)) + @"\" + packageId + ".lnk", exePath);
            }
            if (additionnalShortcut.HasFlag(ShortcutLocation.StartMenu))
            {
                //uniquement si le dossier Bellabex a été crée (existant dans la premiere installation)
                if (new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + @"\Bellabex\").Exists)
                {
                    CreateShortCut(new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu)) + @"\Bellabex\" + packageId + ".lnk", exePath);
                }
            }
        }

        /// <summary>
        /// Creer un raccourci vers l'executable, dans l'endroit defini ("file").
        /// Si le fichier existe deja, il le supprime.
        /// Le working directory est celui de l'executable
        /// </summary>
        /// <param name="file"></param>
        /// <param name="exePath"></param>
        public static void CreateShortCut(string file, string exePath)
        {
            // An existing file is always deleted. Opening it first only tests whether it is a
            // readable link, and if that fails the file is deleted anyway, so the new link always
            // replaces it.
            if (File.Exists(file))
            {
                try
                {
                    var link = new ShellLink();
                    link.Open(file);
                    File.Delete(file);
                }
                catch (Exception)
                {
                    File.Delete(file);
                }
            }

            // Both the target and the icon point to the executable, and index 0 selects its first
            // icon resource.
            var shellLink = new ShellLink
            {
                Target = exePath,
                IconPath = exePath,
                IconIndex = 0 ,
                WorkingDirectory = Path.GetDirectoryName(exePath)
            };
            shellLink.Save(file);
        }

        /// <summary>
        /// Builds the feed URL with the same rule as the updater and names the local app
        /// localPackage, or packageId when that is null. Returns true only when the manager reports
        /// at least one release to apply. Exceptions from the check are not caught here.
        /// </summary>
        public static async Task<bool> CheckUpdate(string packageId, string rootDirectory = null, string updateUrl = null, string localPackage = null)
        {
            var hasUpdate = false;

            if (string.IsNullOrEmpty(updateUrl))
            {
                updateUrl = UpdateServer + packageId;
            }
            else
            {
                if (updateUrl.EndsWith("/"))
                {
                    updateUrl += packageId;
                }
                else
                {
                    updateUrl = updateUrl + "/" + packageId;
                }

            }
            Console.WriteLine("updateUrl");
            Console.WriteLine(updateUrl);
            using (var updateMgr = new UpdateManager(updateUrl, localPackage ?? packageId, rootDirectory))
            {
                var checkForUpdate = await updateMgr.CheckForUpdate();
                

                Console.WriteLine("checkUpdates");



                Console.WriteLine(checkForUpdate.CurrentlyInstalledVersion);
                Console.WriteLine(  checkForUpdate.ReleasesToApply.Count);
                if (checkForUpdate.ReleasesToApply.Count > 0) { hasUpdate = true;  }
                return hasUpdate;
            }
        }

        /// <summary>
        /// Builds the feed URL the same way, removes the uninstall registry entry and then runs a
        /// full uninstall. Any failure is logged but not rethrown, so the returned task looks the
        /// same whether or not the uninstall succeeded.
        /// </summary>
        public static async Task UninstallPackage(string packageId, string rootDirectory = null, string updateUrl = null)
        {
            if (string.IsNullOrEmpty(updateUrl))
            {
                updateUrl = UpdateServer + packageId;
            }
            else
            {
                if (updateUrl.EndsWith("/"))
                {
                    updateUrl += packageId;
                }
                else
                {
                    updateUrl = updateUrl + "/" + packageId;
                }

            }
            using (var updateMgr = new UpdateManager(updateUrl, packageId, rootDirectory))
            {
                try
                {
                    // The registry entry is removed first, so it stays removed even if the
                    // uninstall that follows fails.
                    updateMgr.RemoveUninstallerRegistryEntry();
                    await updateMgr.FullUninstall();
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error(e.Message);
                }
              

            }
        }

        /// <summary>
        /// Retorune true Si le Package (progrmmme ou declianison) a été installé avec Squirrel
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="rootDirectory"></param>
        /// <returns></returns>
        public static bool IsInstalledWithSquirrel(string packageId, out string rootDirectory)
        {
            // The path is fixed under Program Files (x86)\Bellabex\{packageId}, not the per-user
            // Squirrel location.
            var appPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Bellabex\" + packageId;
            //trouver le dossier app-*
            bool hasPackages = false;
            // When the package folder does not exist, the out value is null and the result is
            // false.
            if (!Directory.Exists(appPath))
            {
                rootDirectory = null;
                return false;
            }
            foreach (var d in Directory.GetDirectories(appPath))
            {
                // Tests each full subdirectory path by substring, so any subfolder whose path
                // contains "packages" sets the flag.
                if (d.Contains("packages"))
                {
                    hasPackages = true;
                    break;
                }
            }

            foreach (var d in Directory.GetDirectories(appPath))
            {
                // Needs both a packages folder and an app- folder; without a packages folder this
                // loop can never return true.
                if(d.Contains("app-")&& hasPackages)
                {
                    // Replace removes every occurrence of packageId from the path. The result ends
                    // with a separator, for example C:\...\Bellabex\ for package X.
                    rootDirectory = appPath.Replace(packageId, "");
                    return true;
                }
            }

            rootDirectory = null;
            return false;
        }

        /// <summary>
        /// Retorune true Si le Package norbezo import ou norbezo Manager (et les declianison) a été installé avec Squirrel
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="rootDirectory"></param>
        /// <returns></returns>
        public static bool IsDeclinationInstalledWithSquirrel(string packageId, out string rootDirectory)
        {
            var appPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Bellabex\" + packageId;
            //trouver le dossier app-*
            bool hasPackages = false;
            // Same package folder and existence check as IsInstalledWithSquirrel, and the packages
            // folder must again sit directly inside it.
            if (!Directory.Exists(appPath))
            {
                rootDirectory = null;
                return false;
            }
            foreach (var d in Directory.GetDirectories(appPath))
            {
                if (d.Contains("packages"))
                {
                    hasPackages = true;
                    break;
                }
            }

            //dymbrange import app a le chemin different de l'app manager

            foreach (var d in Directory.GetDirectories(appPath +@"\.."))
            {
                // The app- folders are searched in the parent of the package folder rather than in
                // the package folder itself. Once this package has a packages folder, an app-
                // folder in that parent folder is enough to return true.
                if (d.Contains("app-") && hasPackages)
                {
                    rootDirectory = appPath.Replace(packageId, "");
                    return true;
                }
            }

            rootDirectory = null;
            return false;
        }
    }
}
