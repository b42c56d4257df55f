using System.Collections.Generic;
using Launcher.Core.DataManagers;
using Norbezo.Localization;
using Norbezo.Models;
using Norbezo.ViewModels;

namespace Launcher.Models
{
    /// <summary>
    /// Base of the stored models: a name per language, shown in the current language.
    /// </summary>
    public abstract class LocalizedModel : BaseViewModel
    {
        public Dictionary<ELanguage, string> LocalizedName { get; set; } = new Dictionary<ELanguage, string>();

        /// <summary>
        /// The name in the current language; setting it sets that language's name.
        /// </summary>
        public string Name
        {
            get { return Get(LocalizedName); }
            set { Set(LocalizedName, value, "Name"); }
        }

        public void Initialize()
        {
            ResourceManagerService.LocaleChanged += OnLocaleChanged;
        }

        public void Dispose()
        {
            ResourceManagerService.LocaleChanged -= OnLocaleChanged;
        }

        protected virtual void OnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            OnPropertyChanged("Name");
        }

        protected static string Get(Dictionary<ELanguage, string> texts)
        {
            string text;
            return texts.TryGetValue(GlobalSettings.Instance.CurrentLanguage, out text) ? text : null;
        }

        protected void Set(Dictionary<ELanguage, string> texts, string value, string propertyName)
        {
            texts[GlobalSettings.Instance.CurrentLanguage] = value;
            OnPropertyChanged(propertyName);
        }
    }
}
