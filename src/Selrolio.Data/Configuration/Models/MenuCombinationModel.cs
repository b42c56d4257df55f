/*
 * Bindable view model for one combination of a menu, holding its price, the products offered and
 * chosen, the detail steps and its localized name; each setter goes through SetProperty, so
 * PropertyChanged is raised only when the new value differs from the stored one.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Models
{
    public class MenuCombinationModel : BindableBase
    {
        private int _id;
        private double _price;
        private ICollection<ProductModel> _products;
        private ICollection<ProductModel> _selectedProducts;
        private ICollection<CombinationDetailsModel> _details;
        private ICollection<LocalizedTextModel> _name;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public double Price { get { return _price; } set { SetProperty(ref _price, value); } }

        public ICollection<ProductModel> Products { get { return _products; } set { SetProperty(ref _products, value); } }
        /// <summary>
        /// Replacing a collection notifies; adding to it does not.
        /// </summary>
        public ICollection<ProductModel> SelectedProducts { get { return _selectedProducts; } set { SetProperty(ref _selectedProducts, value); } }
        public ICollection<CombinationDetailsModel> Details { get { return _details; } set { SetProperty(ref _details, value); } }
        public ICollection<LocalizedTextModel> Name { get { return _name; } set { SetProperty(ref _name, value); } }
    }
}
