/*
 * Bindable view model tying a product to its option combinations, with flags for multiple and
 * mandatory choice.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Models
{
    public class ProductOptionDetailModel : BindableBase
    {
        private int _id;
        public ProductModel _product;
        public bool _isMultiple;
        public bool _isMandatory;
        /// <summary>
        /// Every backing field except _id is public; writing one directly changes the value without
        /// raising PropertyChanged.
        /// </summary>
        public ICollection<OptionCombinationModel> _optionCombinations;

        public int Id { get { return _id; } set { SetProperty(ref _id , value); } }
        public ProductModel Product { get { return _product; } set { SetProperty(ref _product, value); } }
        public bool IsMultiple { get { return _isMultiple; } set { SetProperty(ref _isMultiple, value); } }
        public bool IsMandatory { get { return _isMandatory; } set { SetProperty(ref _isMandatory, value); } }
        public ICollection<OptionCombinationModel> OptionCombinations { get { return _optionCombinations; } set { SetProperty(ref _optionCombinations, value); } }
    }
}
