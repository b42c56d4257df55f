/*
 * Holds the category list for one user position and turns a chosen category into a navigation
 * request. Categories are read once in the constructor from CategoryService. The CategorySelected
 * command stores the selection and publishes NavigationRequestedEvent tagged with Position, so
 * only the user zone filtering on that Position navigates. A CategoryModel leads to the
 * "ItemsList" route with its Id, and a MenuCategoryModel leads to "MenusPage". Any other model,
 * including null, only updates SelectedCategory.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Navigation.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Selrolio.Core.ViewModels.UiElements
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ListCategoriesViewModel : BindableBase, IPositioned
    {
        private readonly IEventAggregator _eventAggregator;
        private ICategory _selectedCategory;
        /// <summary>
        /// Position must be set before a category is chosen, or the request is tagged 0 and reaches
        /// the zone at position 0.
        /// </summary>
        public int Position { get; set; }
        public ICommand CategorySelected { get; set; }
        private List<ICategory> _allCategories;

        public ICategory SelectedCategory
        {
            get { return this._selectedCategory; }
            set { this.SetProperty(ref this._selectedCategory, value); }
        }

        public List<ICategory> AllCategories
        {
            get { return this._allCategories; }
            set { this.SetProperty(ref this._allCategories, value); }
        }


        [ImportingConstructor]
        public ListCategoriesViewModel(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
            // Read once per instance. Assigning a new list notifies the view through SetProperty,
            // but adding to or removing from this List does not.
            this.AllCategories = CategoryService.GetCategories().ToList();
            this.CategorySelected = new DelegateCommand<ICategory>(this.OnCategorySelected);
        }

        private void OnCategorySelected(ICategory model)
        {
            // The selection is stored before the type test, so even a model that matches no branch
            // shows as selected.
            this.SelectedCategory = model;
            if (model is CategoryModel)
            {
                CategoryModel category = (CategoryModel) model;
                // The category Id becomes the route parameter for the items page.
                this._eventAggregator.GetEvent<NavigationRequestedEvent>()
                                     .Publish(new NavigationRequestedEventArgs()
                                     {
                                         Destination = new Route("ItemsList", category.Id),
                                         Position = this.Position
                                     });
            }
            else if (model is MenuCategoryModel)
            {
                // The menu entry carries no Id; it always opens the same menus page.
                this._eventAggregator.GetEvent<NavigationRequestedEvent>()
                                     .Publish(new NavigationRequestedEventArgs()
                                     {
                                         Destination = new Route("MenusPage"),
                                         Position = this.Position
                                     });
            }
        }
    }
}
