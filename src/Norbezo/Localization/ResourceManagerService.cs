using System;
using System.Globalization;
using System.Threading;

namespace Norbezo.Localization
{
    /// <summary>
    /// Holds the user interface language and tells the screens when it changes, so they can read
    /// their texts again.
    /// </summary>
    public static class ResourceManagerService
    {
        public static event EventHandler<LocaleChangedEventArgs> LocaleChanged;

        public static CultureInfo CurrentLocale { get; private set; } = CultureInfo.CurrentUICulture;

        public static void ChangeLocale(string cultureName)
        {
            CurrentLocale = CultureInfo.GetCultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = CurrentLocale;
            Thread.CurrentThread.CurrentUICulture = CurrentLocale;
            CultureInfo.DefaultThreadCurrentCulture = CurrentLocale;
            CultureInfo.DefaultThreadCurrentUICulture = CurrentLocale;
            LocaleChanged?.Invoke(null, new LocaleChangedEventArgs(CurrentLocale));
        }
    }
}
