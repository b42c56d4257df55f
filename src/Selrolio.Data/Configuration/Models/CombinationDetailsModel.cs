/*
 * Bindable entry within a menu combination holding a category, an Exceptions product collection, a
 * Quantity, the SelectedProducts and an Order. MenuService sorts details by Order and then by the
 * category's Order, and fills the category's Products with full product copies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Selrolio.Data.Configuration.Domain;
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class CombinationDetailsModel : BindableBase
    {
        private int _id;
        private CategoryModel _category;
        private ICollection<ProductModel> _exceptions;
        private int _quantity;
        private ICollection<ProductModel> _selectedProducts;
        private int _order;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public CategoryModel Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public ICollection<ProductModel> Exceptions
        {
            get => _exceptions;
            set => SetProperty(ref _exceptions, value);
        }

        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public ICollection<ProductModel> SelectedProducts
        {
            get => _selectedProducts;
            set => SetProperty(ref _selectedProducts, value);
        }

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        /// <summary>
        /// SelectedProducts starts as an empty ObservableCollection, so it is non-null and bound
        /// views see adds and removes; Exceptions gets no such default and stays null until it is
        /// assigned.
        /// </summary>
        public CombinationDetailsModel()
        {
            SelectedProducts = new ObservableCollection<ProductModel>();
        }
    }
}
