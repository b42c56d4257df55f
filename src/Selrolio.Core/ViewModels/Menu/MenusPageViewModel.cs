/*
 * Drives the menu-building page, where the user picks a menu, then one of its combinations, then a
 * slot of that combination (a CombinationDetailsModel), and fills the slot with products up to its
 * Quantity. The selections cascade: setting CurrentMenu resets the combination, and setting
 * CurrentCombinationDetails rebuilds Products and records all three choices in the per-Position
 * MenuDetails, so the next Init can restore them. Init must run after Position is set; it binds
 * the page to its zone's journal, details and UpdateMenuEvent stream, through which another page
 * can add or remove products here. Validating publishes the chosen products as a new MenuModel
 * through AddToCartEvent, shows a popup, clears the slots and navigates on when the popup closes.
 */
using Selrolio.Common.Helpers;
using Selrolio.Core.ViewModels.UiElements;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Base;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Navigation.Models;
using Selrolio.Data.Order.Events;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Selrolio.Core.ViewModels.Menu
{
    /// <summary>
    /// The class who manages the menu page
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", "MenusPage")]
    public class MenusPageViewModel : MenuPage
    {
        public IEventAggregator EventAggregator { get; set; }
        public override Route Page { get; set; }

        /// <summary>
        /// Init points this list at the first menu category and uses it as the sticky panel.
        /// </summary>
        [Import]
        public ListCategoriesViewModel Categories { get; set; }
        public JournalService Journal { get; set; }

        private MenuModel _currentMenu;
        public MenuModel CurrentMenu
        {
            get => _currentMenu;
            // Every assignment resets CurrentCombination to the menu's first combination, so a
            // null menu or one with no combinations throws here.
            set
            {
                SetProperty(ref _currentMenu, value);
                CurrentCombination = _currentMenu.Combinations.First();
            }
        }

        private ObservableCollection<ProductModel> _products;
        public ObservableCollection<ProductModel> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }

        private MenuCombinationModel _currentCombination;
        public MenuCombinationModel CurrentCombination
        {
            get { return _currentCombination; }
            set { SetProperty(ref _currentCombination, value); }
        }

        private CombinationDetailsModel _currentCombinationDetails;
        public CombinationDetailsModel CurrentCombinationDetails
        {
            get { return _currentCombinationDetails; }
            // The rest of the setter runs on every assignment, even when SetProperty sees the same
            // value, so CategoryChanged fires each time. MenuDetails must already be set, which
            // Init does before the first assignment.
            set
            {
                 SetProperty(ref _currentCombinationDetails, value);
                MenuDetails.LastMenu = CurrentMenu;
                MenuDetails.LastMenuCombination = CurrentCombination;
                MenuDetails.LastCombinationDetails = CurrentCombinationDetails;

                // Products is reset first, so a null slot leaves an empty list rather than the
                // previous slot's products.
                Products = new ObservableCollection<ProductModel>();
                if (_currentCombinationDetails != null)
                {
                    // With no exceptions the slot shows every combination product found under its
                    // category tree; otherwise only the exception list. The descending sort puts
                    // highlighted products first and keeps their existing order within each group.
                    if (_currentCombinationDetails.Exceptions.Count == 0)
                        Products = new ObservableCollection<ProductModel>(GetProductsFromRootCategory(
                            _currentCombinationDetails.Category).OrderByDescending(p => p.IsHighlighted));
                    else
                        Products = new ObservableCollection<ProductModel>(
                            _currentCombinationDetails.Exceptions.OrderByDescending(p => p.IsHighlighted));
                }
                CategoryChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private MenuDetails _menuDetails;
        public MenuDetails MenuDetails
        {
            get { return _menuDetails; }
            set { SetProperty(ref _menuDetails, value); }
        }

        public ICommand MenuClicked { get; set; }
        public ICommand CategoryClicked { get; set; }
        public ICommand CombinationClicked { get; set; }
        public ICommand AddToMenu { get; set; }
        public ICommand RemoveFromMenu { get; set; }
        public ICommand ValidateMenu { get; set; }
        public ICommand DetailsClicked { get; set; }

        [Import("MenuValidation", typeof(IPopup))]
        public IPopup ValidationScreen { get; set; }

        [Import("OptionSelection", typeof(IPopup))]
        public IPopup<ProductModel, ProductModel> Option { get; set; }

        /// <summary>
        /// Raised after Products has been rebuilt for the new slot.
        /// </summary>
        public EventHandler CategoryChanged { get; set; }

        [ImportingConstructor]
        public MenusPageViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            MenuClicked = new DelegateCommand<MenuModel>(OnMenuClicked);
            CategoryClicked = new DelegateCommand<CombinationDetailsModel>(OnCategoryClicked);
            CombinationClicked = new DelegateCommand<MenuCombinationModel>(OnCombinationClicked);
            AddToMenu = new DelegateCommand<ProductModel>(OnAddToMenu);
            RemoveFromMenu = new DelegateCommand<ProductModel>(OnRemoveFromMenu);
            // The validate command's state is refreshed explicitly with RaiseCanExecute after each
            // change to the selections.
            ValidateMenu = new DelegateCommand(OnValidateMenu, CanValidateMenu);
            DetailsClicked = new DelegateCommand<ProductModel>(OnDetailsClicked);
        }

        /// <summary>
        /// addMode is true when the product is not yet in the slot or the slot still has room. With
        /// Quantity 1 and A already chosen, A gives "False" and B gives "True"; with Quantity 2 and
        /// A chosen, A gives "True". The slot goes in the route's Bag for the details page.
        /// </summary>
        private void OnDetailsClicked(ProductModel productSelected)
        {
            var isNotSelected = !CurrentCombinationDetails.SelectedProducts.Contains(productSelected);
            var canBeAdded = CurrentCombinationDetails.SelectedProducts.Count < CurrentCombinationDetails.Quantity;
            var parameters = new Dictionary<string, string>
                {
                    {"id", productSelected.Id.ToString()},
                    {"addMode", (isNotSelected || canBeAdded).ToString()}
                };
            EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(new NavigationRequestedEventArgs()
            {
                Destination = new Route("ItemDetails", parameters)
                {
                    Bag = CurrentCombinationDetails
                },
                Position = Position
            });
        }

        private void OnCombinationClicked(MenuCombinationModel combination)
        {
            // CurrentCombination is set before looking for a slot because
            // GetNextCategoryNotValidated reads it. The page lands on the first unfilled slot, or
            // the first slot when all are full.
            if (CurrentCombination != combination)
            {
                CurrentCombination = combination;
                CurrentCombinationDetails = GetNextCategoryNotValidated() ?? CurrentCombination.Details.First();
                ValidateMenu.RaiseCanExecute();
            }
        }

        public override async void Init()
        {
            // Order matters: MenuDetails must exist before CurrentCombinationDetails is assigned,
            // because its setter writes back into MenuDetails.
            Journal = JournalManager.GetInstance(Position);
            MenuDetails = MenuDetailsManager.GetMenuDetails(Position);
            Categories.Position = Position;
            // First throws if the category list holds no MenuCategoryModel.
            Categories.SelectedCategory = Categories.AllCategories.OfType<MenuCategoryModel>().First();
            StickyPanel = Categories;
            CurrentMenu = MenuDetails.LastMenu ?? MenuDetails.Menus.First();
            // Setting CurrentMenu has just picked its first combination, and this line replaces
            // that with the stored one when there is one.
            CurrentCombination = MenuDetails.LastMenuCombination ?? CurrentMenu.Combinations.First();
            CurrentCombinationDetails = MenuDetails.LastCombinationDetails ??
                                        CurrentCombination.Details.First();

            // The subscription keeps a strong reference to the subscriber
            // (keepSubscriberReferenceAlive is true), and each Init may come from a new instance,
            // so the previous token is dropped before subscribing again. The filter keeps only
            // events for this page's Position.
            EventAggregator.GetEvent<UpdateMenuEvent>().Unsubscribe(MenuDetails.Token);
            MenuDetails.Token = EventAggregator.GetEvent<UpdateMenuEvent>().Subscribe(UpdateMenuFromDetails,
                ThreadOption.UIThread, true,
                nav => nav.Position == Position);

            // Yields once, so the command refresh runs after the synchronous part of Init has
            // returned to its caller.
            await Task.Delay(1);
            ValidateMenu.RaiseCanExecute();
        }

        private void UpdateMenuFromDetails(UpdateMenuEventArgs args)
        {
            switch (args.Action)
            {
                case MenuUpdateAction.Add:
                    OnAddToMenu(args.Product);
                    break;
                case MenuUpdateAction.Remove:
                    OnRemoveFromMenu(args.Product);
                    break;
                default:
                    // Only Add and Remove are handled; any other action throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool CanValidateMenu()
        {
            // Each slot must be exactly full. Slots of quantity 1 and 2 holding 1 and 1 products
            // give false; 1 and 2 give true.
            return CurrentCombination.Details.All(d => d.SelectedProducts.Count == d.Quantity);
        }

        private void OnValidateMenu()
        {
            // The slots' lists are joined in slot order, so [A] and [B, C] give [A, B, C].
            // Aggregate without a seed throws when the combination has no slots.
            var products = CurrentCombination.Details
                .Select(d => d.SelectedProducts)
                .Aggregate((cur, next) => cur.Concat(next).ToList()).Copy();
            var combi = new MenuCombinationModel
            {
                SelectedProducts = products
            };
            EventAggregator.GetEvent<AddToCartEvent>().Publish(new AddToCartEventArgs
            {
                Position = Position,
                Product = new MenuModel
                {
                    Names = CurrentMenu.Names,
                    Price = CurrentCombination.Price,
                    Combinations = new List<MenuCombinationModel> {combi},
                    SelectedProducts = products
                }
            });
            EventAggregator.GetEvent<PopupRequestedEvent>().Publish(new PopupRequestedEventArgs()
            {
                Position = Position,
                Popup = ValidationScreen
            });
            // The handler unhooks itself when the popup closes, so the handler is attached once
            // per validation; it comes after the zone's own, so the zone has let the popup go
            // when the next page is asked for.
            ValidationScreen.PopupClosed += ValidationScreen_PopupClosed;
            ClearCurrentSelection();
        }

        /// <summary>
        /// Only the stored selections in MenuDetails go back to the first menu, combination and
        /// slot, so the next Init starts there; this instance's current properties are left as they
        /// are.
        /// </summary>
        private void ClearCurrentSelection()
        {
            foreach (var details in CurrentCombination.Details)
            {
                details.SelectedProducts.Clear();
            }
            MenuDetails.LastMenu = MenuDetails.Menus.First();
            MenuDetails.LastMenuCombination = MenuDetails.LastMenu.Combinations.First();
            MenuDetails.LastCombinationDetails = MenuDetails.LastMenuCombination.Details.First();
        }

        private void ValidationScreen_PopupClosed(object sender, PopupClosedEventArgs e)
        {
            // With no plain category the summary route is taken.
            var cat = Categories.AllCategories.OfType<CategoryModel>().FirstOrDefault();
            var nav = cat != null
                ? new Route("ItemsList", cat.Id)
                : new Route("SummaryValidation");
            EventAggregator.GetEvent<NavigationRequestedEvent>().Publish(new NavigationRequestedEventArgs
            {
                Destination = nav,
                Position = Position
            });
            ValidationScreen.PopupClosed -= ValidationScreen_PopupClosed;
        }

        private void OnMenuClicked(MenuModel menu)
        {
            CurrentMenu = menu;
            CurrentCombination = CurrentMenu.Combinations.First();
            CurrentCombinationDetails = GetNextCategoryNotValidated() ?? CurrentCombination.Details.First();
        }

        private void Option_PopupClosed(object sender, PopupClosedEventArgs e)
        {
            // Only a close of type Validate counts as accepting the options. The handler unhooks
            // itself before resuming OnAddToMenu through the task.
            var result = e.Type == PopupClosedType.Validate;
            Option.PopupClosed -= Option_PopupClosed;
            _optionSelection.TrySetResult(result);
        }

        /// <summary>
        /// One pending option choice at a time; each add that needs options replaces it with a new
        /// source.
        /// </summary>
        private TaskCompletionSource<bool> _optionSelection;

        private async void OnAddToMenu(ProductModel clicked)
        {
            // A slot of quantity 0 takes no product, so it has none to make room for.
            if (CurrentCombinationDetails.Quantity <= 0)
                return;

            // A product with mandatory options not yet chosen opens the option popup with the
            // product as payload, and waits. A close that is not a validation adds nothing.
            if (clicked.HasUnselectedMandatoryOptions())
            {
                _optionSelection = new TaskCompletionSource<bool>();
                Option.Payload = clicked;
                Option.PopupClosed += Option_PopupClosed;
                EventAggregator.GetEvent<PopupRequestedEvent>().Publish(new PopupRequestedEventArgs()
                {
                    Position = Position,
                    Popup = Option
                });

                var result = await _optionSelection.Task;
                if (!result)
                    return;
            }
            // A full slot drops its last product to make room. With Quantity 2 and [A, B], adding
            // C gives [A, C].
            if (CurrentCombinationDetails.SelectedProducts.Count >= CurrentCombinationDetails.Quantity)
                CurrentCombinationDetails.SelectedProducts.Remove(CurrentCombinationDetails.SelectedProducts.ToList()[CurrentCombinationDetails.SelectedProducts.Count - 1]);

            CurrentCombinationDetails.SelectedProducts.Add(clicked);
            ValidateMenu.RaiseCanExecute();
        }

        private void OnRemoveFromMenu(ProductModel toRemove)
        {
            // The last entry with a matching Id is removed, so for [A, B, A] removing A drops the
            // third item. Last throws if no entry matches.
            CurrentCombinationDetails.SelectedProducts.Remove(CurrentCombinationDetails
                .SelectedProducts.Last(p => p.Id == toRemove.Id));
            ValidateMenu.RaiseCanExecute();
        }

        private CombinationDetailsModel GetNextCategoryNotValidated()
        {
            // Returns null when every slot holds exactly its quantity.
            return CurrentCombination.Details.FirstOrDefault(c => !(c.SelectedProducts.Count == c.Quantity));
        }

        private void OnCategoryClicked(CombinationDetailsModel details)
        {
            CurrentCombinationDetails = details;
        }

        /// <summary>
        /// Depth first: first the combination's products in this category, then those of each child
        /// and its descendants in turn. The concatenation is lazy and is read when Products builds
        /// its collection, while each level's child list is fetched at once.
        /// </summary>
        private IEnumerable<ProductModel> GetProductsFromRootCategory(CategoryModel category)
        {
            var products = Enumerable.Empty<ProductModel>();
            var childrenCat = CategoryService.GetChildCategories(category).ToList();
            products = products.Concat(CurrentCombination.Products.Where(p => p.Category.Id == category.Id));
            foreach (var child in childrenCat)
            {
                products = products.Concat(GetProductsFromRootCategory(child));
            }
            return products;
        }
    }
}
