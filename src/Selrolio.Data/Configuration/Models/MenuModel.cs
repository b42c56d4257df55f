/*
 * Bindable view model for a menu that can be ordered through IOrderable, carrying its names,
 * price, highlight flag, chosen products and combinations, each raising PropertyChanged only on a
 * real change.
 */
using Selrolio.Data.Configuration.Contracts;
using Prism.Mvvm;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Models
{
    public class MenuModel : BindableBase, IOrderable
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private double _price;
        private bool _isHighlighted;
        private ICollection<ProductModel> _selectedProducts;
        private ICollection<MenuCombinationModel> _combinations;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public ICollection<LocalizedTextModel> Names { get{ return _names; } set { SetProperty(ref _names, value);} }
        public double Price { get { return _price; } set { SetProperty(ref _price, value); } }
        /// <summary>
        /// MenuDetailsManager sorts menus with this flag set ahead of the others.
        /// </summary>
        public bool IsHighlighted { get { return _isHighlighted; } set { SetProperty(ref _isHighlighted, value); } }
        /// <summary>
        /// Replacing the collection notifies bound views; adding items to it does not.
        /// </summary>
        public ICollection<ProductModel> SelectedProducts { get { return _selectedProducts; } set { SetProperty(ref _selectedProducts, value); } }
        public ICollection<MenuCombinationModel> Combinations { get { return _combinations; } set { SetProperty(ref _combinations, value); } }
    }
}
