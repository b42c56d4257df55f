/*
 * Bindable link between an option value and a product option detail. The backing fields are
 * public; only assignments through the properties raise PropertyChanged.
 */
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class OptionCombinationModel : BindableBase
    {
        private int _id;
        public OptionValueModel _optionValue;
        public ProductOptionDetailModel _productOptionDetail;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public OptionValueModel OptionValue { get{ return _optionValue;} set { SetProperty(ref _optionValue, value);} }
        public ProductOptionDetailModel ProductOptionDetail { get { return _productOptionDetail;} set { SetProperty(ref _productOptionDetail, value);} }
    }
}
