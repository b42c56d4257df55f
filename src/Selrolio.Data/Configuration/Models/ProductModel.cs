/*
 * Bindable view model for a product that can be ordered through IOrderable, plus an extension that
 * checks whether its mandatory options are answered. The product holds names, price, image path,
 * descriptions, allergens, category, options and flags, each raising PropertyChanged only when its
 * value changes.
 */
using Selrolio.Data.Configuration.Contracts;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Configuration.Models
{
    public class ProductModel : BindableBase, IOrderable
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private double _price;
        private string _imagePath;
        private bool _isHighlighted;
        private ICollection<LocalizedTextModel> _descriptions;
        private ICollection<LocalizedTextModel> _allergens;
        private CategoryModel _category;
        private ICollection<OptionModel> _options;
        private bool _isSelected;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public ICollection<LocalizedTextModel> Names { get{ return _names; } set { SetProperty(ref _names, value);} }
        public double Price { get { return _price; } set { SetProperty(ref _price, value); } }
        public string ImagePath { get { return _imagePath; } set { SetProperty(ref _imagePath, value); } }
        public bool IsHighlighted { get { return _isHighlighted; } set { SetProperty(ref _isHighlighted, value); } }
        public ICollection<LocalizedTextModel> Descriptions { get { return _descriptions; } set { SetProperty(ref _descriptions, value); } }
        public ICollection<LocalizedTextModel> Allergens { get { return _allergens; } set { SetProperty(ref _allergens, value); } }
        public CategoryModel Category { get { return _category; } set { SetProperty(ref _category, value); } }
        public ICollection<OptionModel> Options { get { return _options; }set { SetProperty(ref _options, value); } }
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }
    }

    public static class ProductModelExtensions
    {
        /// <summary>
        /// Returns true when at least one mandatory option has no selected value. Example: option A
        /// (mandatory, value x unselected, y selected) and option B (mandatory, no values) give
        /// true, because B has nothing selected; with B gone the result is false. Non-mandatory
        /// options are ignored, and Options must not be null.
        /// </summary>
        public static bool HasUnselectedMandatoryOptions(this ProductModel product)
        {
            return product.Options.Where(o => o.Mandatory).Select(o => o.Values).Any(optionValues => !optionValues.Any(v => v.IsSelected));
        }
    }
}
