using System.Windows;
using Norbezo.Utils;

namespace LibraryExample
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // A second copy brings the first to the front and ends.
            SystemHelper.IsAppAlreadyRunning();
            base.OnStartup(e);
        }
    }
}
