// Stand-in for WPFLocalizeExtension: the dictionary that holds the current culture and the
// provider of localized texts and cultures.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Providers
{
    public interface ILocalizationProvider
    {
        ObservableCollection<CultureInfo> AvailableCultures { get; }
    }
}

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public static CultureInfo CurrentCulture => Instance.Culture;

        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public ILocalizationProvider DefaultProvider { get; set; }

        public string Separation { get; set; } = "_";

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value;
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }

        /// <summary>
        /// The obj argument is ignored: the provider goes to the shared instance, not onto obj as
        /// the library's attached property does.
        /// </summary>
        public static void SetDefaultProvider(DependencyObject obj, ILocalizationProvider value)
        {
            Instance.DefaultProvider = value;
        }
    }
}
