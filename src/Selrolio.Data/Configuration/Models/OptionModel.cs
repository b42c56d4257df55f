/*
 * Bindable view model for a product option: names, text to show, picto, its values, and whether a
 * choice is mandatory or may be multiple.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selrolio.Data.Configuration.Models
{
    public class OptionModel : BindableBase
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private ICollection<LocalizedTextModel> _textToShow;
        private string _picto;
        private ObservableCollection<OptionValueModel> _values;
        private bool _mandatory;
        private bool _allowsMultiChoice;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public ICollection<LocalizedTextModel> Names { get { return _names; } set { SetProperty(ref _names, value);} }
        public ICollection<LocalizedTextModel> TextToShow { get { return _textToShow; } set { SetProperty(ref _textToShow, value); } }
        public string Picto { get { return _picto; } set { SetProperty(ref _picto, value); } }
        /// <summary>
        /// Unlike the other properties, this setter has no equality check, so PropertyChanged fires
        /// on every assignment, even of the same collection.
        /// </summary>
        public ObservableCollection<OptionValueModel> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
            }
        }
        public bool Mandatory { get { return _mandatory; } set { SetProperty(ref _mandatory, value); } }
        public bool AllowsMultiChoice { get { return _allowsMultiChoice;} set { SetProperty(ref _allowsMultiChoice, value); } }

        /// <summary>
        /// Values starts as an empty collection so callers can add to it at once;
        /// HasUnselectedMandatoryOptions treats a mandatory option with no values as unselected.
        /// </summary>
        public OptionModel()
        {
            Values = new ObservableCollection<OptionValueModel>();
        }
    }
}
