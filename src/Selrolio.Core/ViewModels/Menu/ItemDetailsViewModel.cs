namespace Selrolio.Core.ViewModels.Menu
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;

    using Selrolio.Common.Helpers;
    using Selrolio.Common.Stats;
    using Selrolio.Data.Configuration.Contracts;
    using Selrolio.Data.Configuration.Models;
    using Selrolio.Data.Configuration.Services;
    using Selrolio.Data.Navigation.Base;
    using Selrolio.Data.Navigation.Contracts;
    using Selrolio.Data.Navigation.Events;
    using Selrolio.Data.Navigation.Models;
    using Selrolio.Data.Order.Events;

    using Norbezo.Statistics;

    using Prism.Commands;
    using Prism.Events;

    using WPFLocalizeExtension.Engine;

    /// <summary>
    /// Contains a business logic for product's details
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", "ItemDetails")]
    public class ItemDetailsViewModel : MenuPage
    {
        /// <summary>
        /// The backing field of <see cref="Page"/>.
        /// </summary>
        private Route _page;

        /// <summary>
        /// The backing field of <see cref="Product"/>.
        /// </summary>
        private ProductModel _product;

        /// <summary>
        /// The backing field of <see cref="CurrentCategory"/>.
        /// </summary>
        private CategoryModel _currentCategory;

        /// <summary>
        /// The backing field of <see cref="Infos"/>.
        /// </summary>
        private ObservableDictionary<string, ICollection<LocalizedTextModel>> _infos;

        /// <summary>
        /// The backing field of <see cref="CurrentInfo"/>.
        /// </summary>
        private KeyValuePair<string, ICollection<LocalizedTextModel>> _currentInfo;

        /// <summary>
        /// The backing field of <see cref="Details"/>.
        /// </summary>
        private UserDetails _details;

        /// <summary>
        /// The backing field of <see cref="IsInMenuMode"/>.
        /// </summary>
        private bool _isInMenuMode;

        /// <summary>
        /// The backing field of <see cref="Quantity"/>.
        /// </summary>
        private int _quantity;

        private CombinationDetailsModel _combinationDetails;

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
                _page = value;
                // The "id" route parameter must be an integer; a missing id converts to 0 and a
                // non-numeric one throws.
                this.Product = ProductService.GetProductById(Convert.ToInt32(_page.GetParameterValue("id")));
                // The option popup works on the same product instance that this page shows.
                Option.Payload = this.Product;
                // Bag holds the menu combination only when the page was opened from a menu;
                // otherwise this is null, and menu-mode quantity counting depends on it.
                _combinationDetails = value.Bag as CombinationDetailsModel;
                // The category is set after Product because it is looked up from the product's own
                // category id.
                CurrentCategory = CategoryService.GetCategoryById(this.Product.Category.Id);
            }
        }

        /// <summary>
        /// Gets or sets the categories card view model.
        /// </summary>
        [Import]
        public ViewModels.UiElements.ListCategoriesViewModel Categories { get; set; }

        /// <summary>
        /// Gets or sets the XAML parameters to pass to view model.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        public ProductModel Product
        {
            get
            {
                return _product;
            }

            set
            {
                SetProperty(ref _product, value);
            }
        }

        /// <summary>
        /// Gets or sets the current category.
        /// </summary>
        public CategoryModel CurrentCategory
        {
            get
            {
                return _currentCategory;
            }

            set
            {
                // The first assignment only records the category; any later change means the guest
                // picked another category, so the page navigates backward to that category's list.
                if (_currentCategory != null)
                {
                    EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(
                        new NavigationRequestedEventArgs
                            {
                                Destination = new Route("ItemsList", value.Id),
                                Position = Position,
                                Direction = Direction.Back
                            });
                }

                SetProperty(ref _currentCategory, value);
            }
        }

        /// <summary>
        /// Gets or sets infos about products.
        /// </summary>
        public ObservableDictionary<string, ICollection<LocalizedTextModel>> Infos
        {
            get
            {
                return _infos;
            }

            set
            {
                SetProperty(ref _infos, value);
            }
        }

        /// <summary>
        /// Gets or sets current displayed info.
        /// </summary>
        public KeyValuePair<string, ICollection<LocalizedTextModel>> CurrentInfo
        {
            get
            {
                return _currentInfo;
            }

            set
            {
                SetProperty(ref _currentInfo, value);
            }
        }

        /// <summary>
        /// Gets or sets user's details.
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
        /// Gets or sets a value indicating whether the page is in menu mode or not.
        /// </summary>
        public bool IsInMenuMode
        {
            get
            {
                return _isInMenuMode;
            }

            set
            {
                SetProperty(ref _isInMenuMode, value);
            }
        }

        /// <summary>
        /// Gets or sets the product's quantity.
        /// </summary>
        public int Quantity
        {
            get
            {
                return _quantity;
            }

            set
            {
                SetProperty(ref _quantity, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if to display an add or delete button.
        /// </summary>
        public bool IsAddMode { get; set; }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets or sets the journal.
        /// </summary>
        public JournalService Journal { get; set; }

        /// <summary>
        /// Gets or sets the command to execute when the user wants to add the product to its cart.
        /// </summary>
        public ICommand AddToCart { get; set; }

        /// <summary>
        /// Gets or sets the command to execute when the user wants to select options.
        /// </summary>
        public ICommand SelectOptions { get; set; }

        /// <summary>
        /// Gets or sets the command to execute to change the currently displayed info.
        /// </summary>
        public ICommand ChangeInfo { get; set; }
        
        /// <summary>
        /// Gets or sets the command to execute when the user wants to remove this product from its cart.
        /// </summary>
        public ICommand RemoveFromCart { get; set; }

        /// <summary>
        /// Gets or sets the option selection popup.
        /// </summary>
        [Import("OptionSelection", typeof(IPopup))]
        public IPopup<ProductModel, ProductModel> Option { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemDetailsViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        [ImportingConstructor]
        public ItemDetailsViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            Infos = new ObservableDictionary<string, ICollection<LocalizedTextModel>>();
            AddToCart = new DelegateCommand(OnAddToCart);
            SelectOptions = new DelegateCommand(OnSelectOption);
            // The parameter is nullable so a command fired with no or unusable parameter reaches
            // OnChangeInfo as null and is ignored.
            ChangeInfo = new DelegateCommand<KeyValuePair<string, ICollection<LocalizedTextModel>>?>(OnChangeInfo);
            RemoveFromCart = new DelegateCommand(OnRemoveFromCart);
        }

        private void OnChangeInfo(KeyValuePair<string, ICollection<LocalizedTextModel>>? info)
        {
            if (info != null)
            {
                this.CurrentInfo = info.Value;
            }
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public override void Init()
        {
            // Journal and Details are per-position instances, so each kiosk position keeps its own
            // history and cart.
            this.Journal = JournalManager.GetInstance(this.Position);
            this.Details = UserDetailsManager.GetInstance(this.Position);

            this.Categories.Position = this.Position;
            // The sticky panel highlights the top-level category, not the product's direct
            // subcategory.
            this.Categories.SelectedCategory = CategoryModelExtensions.GetRootCategory(this.CurrentCategory);

            this.StickyPanel = this.Categories;

            // The description tab is always added, so Infos is never empty and First below always
            // succeeds.
            Infos.Add("Desc.", Product.Descriptions);
            
            // The allergen tab is shown only when there is non-blank allergen text for the current
            // UI culture.
            if (!string.IsNullOrWhiteSpace(this.Product.Allergens.FirstOrDefault(l => l.Culture == LocalizeDictionary.CurrentCulture.Name)?.Text))
            {
                Infos.Add("Allergènes", Product.Allergens);
            }

            CurrentInfo = Infos.First();
 
          
            // Menu mode is inferred from the page the guest came from; it decides whether cart
            // actions change the cart or the menu combination.
            IsInMenuMode = Journal.PeekPreviousPage().Name == "MenusPage";
            // Without an "addMode" parameter the page defaults to add mode.
            IsAddMode = Page.GetParameterValue("addMode") == null || Convert.ToBoolean(Page.GetParameterValue("addMode"));
            // Quantity is read after IsInMenuMode is set, because it counts from the combination
            // in menu mode and from the cart otherwise.
            Quantity = GetProductQuantity();

            StatisticHelper.WriteStatistic(StatsNames.ItemClicked, Product.Id);
        }

        private void Option_PopupClosed(object sender, PopupClosedEventArgs<ProductModel> e)
        {
            if (e.Type == PopupClosedType.Validate)
            {
                // Each option takes its values from the matching option in the same result, found
                // by id; Single throws if two options share an id.
                foreach (OptionModel option in e.Result.Options)
                {
                    option.Values =
                        e.Result.Options.Single(o => o.Id == option.Id).Values;
                }
            }

            // The handler unsubscribes itself so the next OnSelectOption does not add a second
            // subscription.
            Option.PopupClosedWithResult -= Option_PopupClosed;
        }

        private void OnSelectOption()
        {
            // Subscribed on each opening and removed on closing, so exactly one handler is
            // attached per popup.
            this.Option.PopupClosedWithResult += this.Option_PopupClosed;
            this.Option.Position = this.Position;

            this.EventAggregator.GetEvent<PopupRequestedEvent>().Publish(
                new PopupRequestedEventArgs { Position = Position, Popup = Option });
        }

        private void OnAddToCart()
        {
            // In menu mode the button adds or removes according to IsAddMode and then returns to
            // the menu page, since the product was chosen for one combination slot.
            if (IsInMenuMode)
            {
                EventAggregator.GetEvent<UpdateMenuEvent>().Publish(
                    new UpdateMenuEventArgs
                        {
                        Position = Position,
                            Product = Product,
                            Action = IsAddMode ? MenuUpdateAction.Add : MenuUpdateAction.Remove
                        });

                GoBack();
            }
            else
            {
                EventAggregator.GetEvent<AddToCartEvent>().Publish(
                    new AddToCartEventArgs
                        {
                            Position = Position,
                            Product = Product
                        });
            }

            // Recounted after publishing so the shown quantity follows the cart, assuming the
            // handlers run synchronously.
            Quantity = GetProductQuantity();
        }

        private void OnRemoveFromCart()
        {
            if (IsInMenuMode)
            {
                EventAggregator.GetEvent<UpdateMenuEvent>().Publish(
                    new UpdateMenuEventArgs
                        {
                            Position = Position,
                            Product = Product,
                            Action = MenuUpdateAction.Remove
                        });

                GoBack();
            }
            else
            {
                EventAggregator.GetEvent<DeleteProductEvent>().Publish(
                    new DeleteProductEventArgs
                {
                    Position = Position,
                    ToDelete = Product
                });
            }

            Quantity = GetProductQuantity();
        }

        private void GoBack()
        {
            // The previous page is taken from this position's journal, so going back stays within
            // the same kiosk position.
            Route destination = Journal.GetPreviousPage();

            EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(
                new NavigationRequestedEventArgs { Destination = destination, Position = Position, Direction = Direction.Back });
        }

        private int GetProductQuantity()
        {
            if (IsInMenuMode)
            {
                // In menu mode the count comes from the combination passed in the route bag, one
                // entry per selected unit.
                return _combinationDetails.SelectedProducts.Count(p => p.Id == Product.Id);
            }

            // The cart is keyed by position; a position with no cart entry yields null and a count
            // of 0.
            ICollection<IOrderable> products = Details.Cart.SingleOrDefault(c => c.Key == Position).Value;

            if (products == null)
            {
                return 0;
            }

            // Only ProductModel entries are counted, matched by id, so two copies of the same
            // product count as 2.
            return products.OfType<ProductModel>().Count(p => p.Id == Product.Id);
        }
    }
}
