namespace Selrolio.Core.ViewModels.Menu
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;

    using Selrolio.Data.Configuration.Models;
    using Selrolio.Data.Configuration.Services;
    using Selrolio.Data.Navigation.Base;
    using Selrolio.Data.Navigation.Contracts;
    using Selrolio.Data.Navigation.Events;
    using Selrolio.Data.Navigation.Models;
    using Selrolio.Common.Helpers;

    using Prism.Commands;
    using Prism.Events;
    using Selrolio.Data.Order.Events;

    /// <summary>
    /// This class contains a business logic for the list of products.
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", "ItemsList")]
    public class ItemsListViewModel : MenuPage
    {
        /// <summary>
        /// The backing field of <see cref="Page"/>.
        /// </summary>
        private Route _page;

        /// <summary>
        /// The backing field of <see cref="CurrentCategory"/>.
        /// </summary>
        private CategoryModel _currentCategory;

        /// <summary>
        /// The backing field of <see cref="CurrentSubcategory"/>.
        /// </summary>
        private CategoryModel _currentSubcategory;

        /// <summary>
        /// The backing field of <see cref="Subcategories"/>.
        /// </summary>
        private List<CategoryModel> _subcategories;

        /// <summary>
        /// The backing field of <see cref="CurrentSubsubcategory"/>.
        /// </summary>
        private CategoryModel _currentSubsubcategory;

        /// <summary>
        /// The backing field of <see cref="Subsubcategories"/>.
        /// </summary>
        private List<CategoryModel> _subsubcategories;

        /// <summary>
        /// The backing field of <see cref="Products"/>.
        /// </summary>
        private ObservableCollection<ProductModel> _products;

        /// <summary>
        /// The backing field of <see cref="AllCategories"/>.
        /// </summary>
        private ObservableCollection<CategoryModel> _allCategories;

        /// <summary>
        /// The backing field of <see cref="Title"/>.
        /// </summary>
        private ObservableCollection<LocalizedTextModel> _title;

        /// <summary>
        /// The backing field of <see cref="Details"/>.
        /// </summary>
        private UserDetails _details;

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets or sets the journal.
        /// </summary>
        public JournalService Journal { get; set; }

        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        public override Route Page
        {
            get
            {
                return _page;
            }

            set
            {
                SetProperty(ref _page, value);
            }
        }

        /// <summary>
        /// Gets or sets the XAML parameters to pass to view model.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Gets or sets the categories card view model.
        /// </summary>
        [Import]
        public ViewModels.UiElements.ListCategoriesViewModel Categories { get; set; }

        /// <summary>
        /// Gets or sets the current selected category.
        /// </summary>
        public CategoryModel CurrentCategory
        {
            get
            {
                return _currentCategory;
            }

            set
            {
                SetProperty(ref _currentCategory, value);
            }
        }

        /// <summary>
        /// Gets or sets the current selected subcategory.
        /// </summary>
        public CategoryModel CurrentSubcategory
        {
            get
            {
                return _currentSubcategory;
            }

            set
            {
                SetProperty(ref _currentSubcategory, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected category's subcategories.
        /// </summary>
        public List<CategoryModel> Subcategories
        {
            get
            {
                return _subcategories;
            }

            set
            {
                SetProperty(ref _subcategories, value);
            }
        }

        /// <summary>
        /// Gets or sets the current selected subcategory.
        /// </summary>
        public CategoryModel CurrentSubsubcategory
        {
            get
            {
                return _currentSubsubcategory;
            }

            set
            {
                SetProperty(ref _currentSubsubcategory, value);
            }
        }

        /// <summary>
        /// Gets or sets the subcategory's subcategories.
        /// </summary>
        public List<CategoryModel> Subsubcategories
        {
            get
            {
                return _subsubcategories;
            }

            set
            {
                SetProperty(ref _subsubcategories, value);
            }
        }

        /// <summary>
        /// Gets or sets the products.
        /// </summary>
        public ObservableCollection<ProductModel> Products
        {
            get
            {
                return _products;
            }

            set
            {
                SetProperty(ref _products, value);
                // Assigning Separation to itself raises a change in the localization engine, so
                // bound localized texts refresh for the new product list.
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Separation =
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Separation;
            }
        }

        /// <summary>
        /// Gets or sets all categories.
        /// </summary>
        public ObservableCollection<CategoryModel> AllCategories
        {
            get
            {
                return _allCategories;
            }

            set
            {
                SetProperty(ref _allCategories, value);
            }
        }

        /// <summary>
        /// Gets or sets the current selected category's title.
        /// </summary>
        public ObservableCollection<LocalizedTextModel> Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        /// <summary>
        /// Gets or sets the user's details.
        /// </summary>
        public UserDetails Details
        {
            get
            {
                return _details;
            }

            set
            {
                SetProperty(ref _details, value);
            }
        }

        /// <summary>
        /// Gets or sets the command triggered when the user wants to see more details about the product.
        /// </summary>
        public ICommand DetailsClicked { get; set; }

        /// <summary>
        /// Gets or sets the command triggered when the user wants to add a product to its cart.
        /// </summary>
        public ICommand AddToCart { get; set; }

        /// <summary>
        /// Gets or sets the command triggered when the user wants to remove a product from its cart.
        /// </summary>
        public ICommand RemoveFromCart { get; set; }

        /// <summary>
        /// Gets or sets the command triggered when the user wants to see a product list of a subcategory.
        /// </summary>
        public ICommand SubcategorySelected { get; set; }
        
        /// <summary>
        /// Gets or sets the command triggered when the user wants to to see a product list of a subsubcategory.
        /// </summary>
        public ICommand SubsubcategorySelected { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemsListViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        [ImportingConstructor]
        public ItemsListViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            // Categories are loaded once per instance; Init looks up the current category in this
            // list.
            AllCategories = new ObservableCollection<CategoryModel>(CategoryService.GetCategories().OfType<CategoryModel>());
            DetailsClicked = new DelegateCommand<ProductModel>(OnDetailsClicked);
            AddToCart = new DelegateCommand<ProductModel>(OnAddToCart);
            RemoveFromCart = new DelegateCommand<ProductModel>(OnRemoveFromCart);
            SubcategorySelected = new DelegateCommand<CategoryModel>(OnSubcategorySelected);
            SubsubcategorySelected = new DelegateCommand<CategoryModel>(OnSubsubcategorySelected);
        }

        private void OnSubsubcategorySelected(CategoryModel cat)
        {
            CurrentSubsubcategory = cat;
            Products = GetProductsByCategory(CurrentSubsubcategory);
        }

        /// <summary>
        /// Each product is fetched again by id so the list shows full product data rather than the
        /// category's shallow entries; an empty category gives an empty list.
        /// </summary>
        private ObservableCollection<ProductModel> GetProductsByCategory(CategoryModel category)
        {
            var productsList = new ObservableCollection<ProductModel>();

            foreach (ProductModel productModel in category.Products)
            {
                productsList.Add(
                    ProductService.GetProductById(productModel.Id));
            }

            return productsList;
        }

        private void OnSubcategorySelected(CategoryModel cat)
        {
            CurrentSubcategory = cat;
            Title = new ObservableCollection<LocalizedTextModel>(CurrentSubcategory.Names);
            Products = GetProductsByCategory(CurrentSubcategory);
            Subsubcategories = CategoryService.GetChildCategories(CurrentSubcategory).ToList();
            // A subcategory with no products of its own falls through to its first child, so the
            // guest is not shown an empty list.
            if (this.Products == null || this.Products.Count == 0)
            {
                if (this.Subsubcategories.Any())
                {
                    this.OnSubsubcategorySelected(this.Subsubcategories.First());
                }
            }
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public override void Init()
        {
            Journal = JournalManager.GetInstance(Position);
            Details = UserDetailsManager.GetInstance(Position);
            // The route "id" must match exactly one category; none or several make Single throw.
            CurrentCategory = AllCategories.Single(c => c.Id == Convert.ToInt32(_page.GetParameterValue("id")));
            Categories.Position = Position;
            Categories.SelectedCategory = CurrentCategory;
            Title = new ObservableCollection<LocalizedTextModel>(CurrentCategory.Names);

            Subcategories = CategoryService.GetChildCategories(CurrentCategory).ToList();
            Products = GetProductsByCategory(CurrentCategory);
            // The same fallback as for subcategories: with no direct products the first
            // subcategory is opened, which may in turn open its first child.
            if (this.Products == null || this.Products.Count == 0)
            {
                if (this.Subcategories.Any())
                {
                    this.OnSubcategorySelected(this.Subcategories.First());
                }
            }

            StickyPanel = Categories;
        }

        private void OnDetailsClicked(ProductModel productSelected)
        {
            EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(
                new NavigationRequestedEventArgs { Destination = new Route("ItemDetails", productSelected.Id), Position = this.Position });
        }

        private void OnAddToCart(ProductModel toAdd)
        {
            // A copy is added so later option changes on a cart entry do not alter the listed
            // product or other cart entries.
            this.EventAggregator.GetEvent<AddToCartEvent>().Publish(new AddToCartEventArgs { Position = Position, Product = toAdd.Copy() });
        }

        private void OnRemoveFromCart(ProductModel toDelete)
        {
            EventAggregator.GetEvent<DeleteProductEvent>().Publish(
                new DeleteProductEventArgs
                    {
                        Position = Position, ToDelete = toDelete
                    });
        }
    }
}
