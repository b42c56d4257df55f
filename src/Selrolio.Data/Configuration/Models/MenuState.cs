/*
 * Bindable state for a menu being filled in: the menu, a map from category Id to whether that
 * category is validated, and the products chosen so far.
 */
using Selrolio.Common.Helpers;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Selrolio.Data.Configuration.Models
{
    public class MenuState : BindableBase
    {
        private MenuModel _menu;
        private ObservableDictionary<int, bool> _validatedCategories;
        private ObservableCollection<ProductModel> _selectedProducts;

        public MenuModel Menu
        {
            get { return _menu; }
            set { SetProperty(ref _menu, value); }
        }
        public ObservableDictionary<int, bool> ValidatedCategories { get { return _validatedCategories; } set { SetProperty(ref _validatedCategories, value); } }
        /// <summary>
        /// Observable, so adding products notifies bound views.
        /// </summary>
        public ObservableCollection<ProductModel> SelectedProducts { get { return _selectedProducts;} set { SetProperty(ref _selectedProducts, value); } }
    }
}
