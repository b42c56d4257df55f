// Stand-in for squirrel.windows: an update manager over a release folder or URL holding a RELEASES
// file ("SHA1 name-version-full.nupkg size" per line); applying a release unzips the package's
// lib folder into <root>\<app>\app-<version>.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NuGet;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        StartMenu = 1,
        Desktop = 2,
        AppRoot = 8
    }

    public class ReleaseEntry
    {
        public string Filename { get; set; }
        public SemanticVersion Version { get; set; }
    }

    public class UpdateInfo
    {
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }
        public List<ReleaseEntry> ReleasesToApply { get; set; }
    }

    public class UpdateManager : IDisposable
    {
        private readonly string _urlOrPath;

        public UpdateManager(string urlOrPath, string applicationName, string rootDirectory = null)
        {
            _urlOrPath = urlOrPath;
            RootAppDirectory = Path.Combine(rootDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationName);
        }

        public string RootAppDirectory { get; }

        public Task<UpdateInfo> CheckForUpdate()
        {
            return Task.Run(() =>
            {
                var installed = Directory.Exists(RootAppDirectory)
                    ? Directory.GetDirectories(RootAppDirectory, "app-*")
                        .Select(d => new ReleaseEntry { Filename = d, Version = SemanticVersion.Parse(Path.GetFileName(d).Substring(4)) })
                        .OrderBy(r => r.Version).LastOrDefault()
                    : null;
                var releases = ReadReleases().Where(r => installed == null || r.Version > installed.Version).OrderBy(r => r.Version).ToList();
                return new UpdateInfo { CurrentlyInstalledVersion = installed, ReleasesToApply = releases };
            });
        }

        public async Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            var info = await CheckForUpdate();
            var latest = info.ReleasesToApply.LastOrDefault();
            if (latest == null)
            {
                return null;
            }
            var package = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nupkg");
            Fetch(latest.Filename, package);
            progress?.Invoke(50);
            var target = Path.Combine(RootAppDirectory, "app-" + latest.Version);
            using (var zip = ZipFile.OpenRead(package))
            {
                foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name.Length > 0))
                {
                    // Files from every subfolder of lib/ are written flat into the app folder, so
                    // files with the same name overwrite each other; Squirrel keeps the structure
                    // below the framework folder.
                    var file = Path.Combine(target, Path.GetFileName(entry.FullName));
                    Directory.CreateDirectory(target);
                    entry.ExtractToFile(file, true);
                }
            }
            File.Delete(package);
            progress?.Invoke(100);
            return latest;
        }

        public void RemoveUninstallerRegistryEntry()
        {
            // No Windows registry here: nothing to remove.
        }

        public Task FullUninstall()
        {
            return Task.Run(() =>
            {
                if (Directory.Exists(RootAppDirectory))
                {
                    // Only the folder is deleted; Squirrel's FullUninstall also runs the app's
                    // uninstall hook and removes its shortcuts.
                    Directory.Delete(RootAppDirectory, true);
                }
            });
        }

        public void Dispose()
        {
        }

        private IEnumerable<ReleaseEntry> ReadReleases()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".releases");
            Fetch("RELEASES", file);
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
            {
                // Only the file name is read from each line; Squirrel also checks the downloaded
                // package against the SHA1 and size listed here.
                var name = line.Split(' ')[1];
                var match = Regex.Match(name, @"-(\d+(\.\d+)+[^-]*)-(full|delta)\.nupkg$");
                // Delta packages are skipped, whereas Squirrel can apply them.
                if (match.Success && match.Groups[3].Value == "full")
                {
                    yield return new ReleaseEntry { Filename = name, Version = SemanticVersion.Parse(match.Groups[1].Value) };
                }
            }
        }

        private void Fetch(string name, string destination)
        {
            if (_urlOrPath.StartsWith("http://") || _urlOrPath.StartsWith("https://"))
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(_urlOrPath.TrimEnd('/') + "/" + name, destination);
                }
            }
            else
            {
                File.Copy(Path.Combine(_urlOrPath, name), destination, true);
            }
        }
    }
}
