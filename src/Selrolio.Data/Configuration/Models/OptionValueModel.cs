/*
 * Bindable view model for one selectable value of an option, with names, icon, a reference back to
 * its option and a selection flag.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Models
{
    public class OptionValueModel : BindableBase
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private string _icon;
        private OptionModel _option;
        private bool _isSelected;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public ICollection<LocalizedTextModel> Names { get { return _names; } set { SetProperty(ref _names, value); } }
        public string Icon { get { return _icon; } set { SetProperty(ref _icon, value); } }
        public OptionModel Option { get { return _option; } set { SetProperty(ref _option, value); } }

        /// <summary>
        /// HasUnselectedMandatoryOptions reads this flag to decide whether a mandatory option has a
        /// choice.
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }
    }
}
