using System.Resources;

namespace Launcher.Core.Resources
{
    /// <summary>
    /// Texts of SplashScreenMessage.resx, read in the current user interface culture.
    /// </summary>
    public static class SplashScreenMessage
    {
        private static readonly ResourceManager Strings = new ResourceManager("Launcher.Core.Resources.SplashScreenMessage", typeof(SplashScreenMessage).Assembly);

        public static string Update_Download => Strings.GetString("Update_Download");
    }
}
