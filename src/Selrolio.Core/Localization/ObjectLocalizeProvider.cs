using System.Collections.ObjectModel;
using System.Globalization;
using Selrolio.Data.Configuration.Repositories;
using WPFLocalizeExtension.Providers;

namespace Selrolio.Core.Localization
{
    /// <summary>
    /// Localization provider of the catalogue: its cultures are those of the stored localized
    /// texts.
    /// </summary>
    public class ObjectLocalizeProvider : ILocalizationProvider
    {
        public ObjectLocalizeProvider()
        {
            using (var repository = new LocalizedTextRepository())
            {
                AvailableCultures = new ObservableCollection<CultureInfo>(repository.GetDistinctCultures());
            }
        }

        public ObservableCollection<CultureInfo> AvailableCultures { get; }
    }
}
