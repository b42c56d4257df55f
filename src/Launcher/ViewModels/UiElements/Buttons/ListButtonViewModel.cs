/*
 * List button that adds a bindable Name; InterfaceScreenViewModel sets it to its upper-cased
 * localized title.
 */
using Norbezo.ViewModels;

namespace Launcher.ViewModels.UiElements.Buttons
{
    public class ListButtonViewModel : BaseButtonViewModel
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
