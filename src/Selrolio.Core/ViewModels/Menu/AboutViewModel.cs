using System.Collections.Generic;
using System.ComponentModel.Composition;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Base;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Models;

namespace Selrolio.Core.ViewModels.Menu
{
    /// <summary>
    /// The "A propos" page: the about texts the back office puts in the settings.
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", PageName.About)]
    public class AboutViewModel : MenuPage
    {
        private ICollection<LocalizedTextModel> _texts;

        public override Route Page { get; set; }

        /// <summary>
        /// The localized texts of the about page.
        /// </summary>
        public ICollection<LocalizedTextModel> Texts
        {
            get { return _texts; }
            set { SetProperty(ref _texts, value); }
        }

        public override void Init()
        {
            Texts = SettingsService.GetFirstSettings().About;
        }
    }
}
