/*
 * Shows the menu home page's categories and turns a category pick into a navigation request
 * published through the event aggregator. Categories are read from CategoryService once, at
 * construction. A CategoryModel leads to the items list for that category's id, a
 * MenuCategoryModel leads to the menus page, and any other selection publishes nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Base;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Navigation.Models;
using Prism.Commands;
using Prism.Events;

namespace Selrolio.Core.ViewModels.Menu
{
    /// <summary>
    /// The class who manages the menu home page
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", "MenuHome")]
    public class MenuHomeViewModel : MenuPage
    {
        public IEventAggregator EventAggregator { get; set; }
        public object Parameter { get; set; }
        public override Route Page { get; set; }

        private ObservableCollection<ICategory> _categories;
        public ObservableCollection<ICategory> Categories
        {
            get { return _categories; }
            set { SetProperty(ref _categories, value); }
        }

        private ICategory _selectedCategory;
        public ICategory SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }
        public ICommand CategorySelected { get; set; }

        /// <summary>
        /// MEF creates a new instance for each import because of the NonShared policy, so each
        /// instance reads the categories again. Init adds nothing to what the constructor has
        /// already loaded.
        /// </summary>
        [ImportingConstructor]
        public MenuHomeViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            CategorySelected = new DelegateCommand<ICategory>(OnCategorySelected);
            LoadCategories();
        }

        public override void Init()
        {

        }

        private void LoadCategories()
        {
            // A new collection is built from the service's result, so later changes to this list
            // do not go back to the service.
            Categories = new ObservableCollection<ICategory>(CategoryService.GetCategories());
        }

        public void OnCategorySelected(ICategory selected)
        {
            if (selected is CategoryModel cat)
            {
                // The category id travels as the route parameter, and Position tells the
                // navigation handler which page asked for it.
                EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(new NavigationRequestedEventArgs()
                {
                    Destination = new Route("ItemsList", cat.Id),
                    Position = Position
                });
            }
            else if (selected is MenuCategoryModel)
            {
                EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(new NavigationRequestedEventArgs()
                {
                    Destination = new Route("MenusPage"),
                    Position = Position
                });
            }
        }
    }
}
