// Stand-in for squirrel.windows' Squirrel.Shell.ShellLink: without COM, the link is a small text
// file holding its target, icon and working directory, one per line.
using System.IO;

namespace Squirrel.Shell
{
    public class ShellLink
    {
        public string Target { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }
        public string WorkingDirectory { get; set; }

        public void Open(string linkFile)
        {
            var lines = File.ReadAllLines(linkFile);
            Target = lines[0];
            IconPath = lines[1];
            IconIndex = int.Parse(lines[2]);
            WorkingDirectory = lines[3];
        }

        public void Save(string linkFile)
        {
            File.WriteAllLines(linkFile, new[] { Target, IconPath, IconIndex.ToString(), WorkingDirectory });
        }
    }
}
