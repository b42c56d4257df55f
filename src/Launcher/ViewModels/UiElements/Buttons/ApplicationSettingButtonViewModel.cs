/*
 * Settings button view model that adds only a bindable Name to its base button, raising a change
 * notification each time it is set.
 */
using Norbezo.Models;
using Norbezo.ViewModels;
using Launcher.Models;
using Prism.Commands;

namespace Launcher.ViewModels.UiElements.Buttons
{
    public class ApplicationSettingButtonViewModel : BaseButtonViewModel
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }


    }
}
