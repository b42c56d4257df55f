using System.Globalization;
using System.Resources;

namespace Launcher.Core.Resources
{
    /// <summary>
    /// Texts of SplashScreenMessage.resx, read in the current user interface culture.
    /// </summary>
    public static class SplashScreenMessage
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Launcher.Core.Resources.SplashScreenMessage", typeof(SplashScreenMessage).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string Update_Download => ResourceManager.GetString("Update_Download", Culture);
    }
}
