using System.Globalization;
using System.Resources;

namespace Selrolio.Core.Localization.Resources
{
    /// <summary>
    /// Texts of the kiosk, read from SelrolioTexts.resx in the current UI culture.
    /// </summary>
    public static class SelrolioTexts
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager("Selrolio.Core.Localization.Resources.SelrolioTexts", typeof(SelrolioTexts).Assembly);

        public static string ServerCalled => ResourceManager.GetString("ServerCalled", CultureInfo.CurrentUICulture);

        public static string CommandSent => ResourceManager.GetString("CommandSent", CultureInfo.CurrentUICulture);
    }
}
