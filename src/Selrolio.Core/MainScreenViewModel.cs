/*
 * Runs the main ordering screen for a table split into user zones, numbered by position from 1 up
 * to a configured maximum of at most four. Each zone's products are kept in a concurrent
 * dictionary keyed by position. Add, delete and zone-state events from the Prism event aggregator
 * update that dictionary, and each change is republished as a CartUpdatedEvent. That event carries
 * only the carts of zones that are not in the Ready state. Messages from the CommandMediator drive
 * the order lifecycle: validation, cancel, progress and end. The same object also serves the admin
 * panel, checking its password against app settings, and switches the UI language through
 * LocalizeDictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Selrolio.Common;
using Selrolio.Common.Helpers;
using Selrolio.Core.Cart;
using Selrolio.Core.Mediator;
using Selrolio.Core.ViewModels.Buttons;
using Selrolio.Core.ViewModels.Menu.Popups;
using Norbezo.Extensions;
using Selrolio.Data;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Order.Events;
using Selrolio.Data.Printing.Contracts;
using Norbezo.Utils;
using Norbezo.VirtualKeyboard.ViewModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using WPFLocalizeExtension.Engine;
using NLog;

namespace Selrolio.Core
{
    [Export]
    public class MainScreenViewModel : BindableBase
    {
        /// <summary>
        /// Upper bound and fallback for the MaximumUsers setting. GetMaximumUsers returns this
        /// value whenever the setting is missing, not an integer, negative or above it.
        /// </summary>
        private const int MAX_USERS = 4;

        /// <summary>
        /// Initialize calls CreateExport on this factory once per zone, the first time zones are
        /// built.
        /// </summary>
        private readonly ExportFactory<IUserModel> _userFactory;

        private List<IUserModel> _users;
        private SettingsModel _settings;
        private bool _showPanel;
        private bool _isCommandButtonVisible;
        private bool _showFinalValidation;
        private List<AdminOptionModel> _options;
        private SecureString _password;
        private bool _isKeyboardVisible;
        private bool _isPasswordWrong;
        private VirtualKeyBoardViewModel _keyboardViewModel;
        private bool _isLanguageOpen;
        private CultureInfo _currentCulture;
        private FinalValidationButtonViewModel _finalValidationButtonViewModel;
        private TaskCompletionSource<bool> _optionSelection;
        /// <summary>
        /// Holds the zone list built by the first Initialize call. While it is null, Initialize
        /// creates zones; once set, later calls only reload them.
        /// </summary>
        private List<IUserModel> users;

        public int MaximumUsers { get; set; }

        public List<IUserModel> Users
        {
            get { return _users; }
            set { SetProperty(ref _users, value); }
        }

        /// <summary>
        /// Maps a zone position (1-based, like IUserModel.Position) to the products added there.
        /// Every publishing handler looks up Users.Single by the key, so each key must match
        /// exactly one zone's Position or the lookup throws. Initialize replaces the whole
        /// dictionary, while CommandEnded clears it in place.
        /// </summary>
        public ConcurrentDictionary<int, List<IOrderable>> Cart;

        public IEventAggregator EventAggregator { get; set; }

        public SettingsModel Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value); }
        }

        public bool ShowPanel
        {
            get { return _showPanel; }
            set { SetProperty(ref _showPanel, value); }
        }

        public bool IsCommandButtonVisible
        {
            get { return _isCommandButtonVisible; }
            set { SetProperty(ref _isCommandButtonVisible, value); }
        }

        public bool ShowFinalValidation
        {
            get { return _showFinalValidation; }
            set { SetProperty(ref _showFinalValidation, value); }
        }

        public List<AdminOptionModel> Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value); }
        }

        public SecureString Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public bool IsKeyboardVisible
        {
            get { return _isKeyboardVisible; }
            set { SetProperty(ref _isKeyboardVisible, value); }
        }

        public bool IsPasswordWrong
        {
            get { return _isPasswordWrong; }
            set { SetProperty(ref _isPasswordWrong, value); }
        }

        public VirtualKeyBoardViewModel KeyboardViewModel
        {
            get { return _keyboardViewModel; }
            set { SetProperty(ref _keyboardViewModel, value); }
        }

        public bool IsLanguageOpen
        {
            get { return _isLanguageOpen; }
            set { SetProperty(ref _isLanguageOpen, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<CultureInfo> AllCultures
        {
            // The language list comes straight from the localization provider's available
            // cultures, so the panel offers whatever cultures it has.
            get { return LocalizeDictionary.Instance.DefaultProvider.AvailableCultures; }
        }

        public CultureInfo CurrentCulture
        {
            get { return _currentCulture; }
            set
            {
                SetProperty(ref _currentCulture, value);
                // Each assignment also switches the application-wide localization culture, built
                // anew from the culture name. The value must not be null, since its Name is read.
                LocalizeDictionary.Instance.Culture = new CultureInfo(value.Name);
            }
        }

        public ICommand OpenAdminPanel { get; set; }

        public ICommand CloseAdminPanel { get; set; }

        public ICommand OptionClicked { get; set; }

        public ICommand PasswordValidated { get; set; }

        public ICommand ChangeLanguage { get; set; }

        public ICommand OpenLanguagePanel { get; set; }

        public FinalValidationButtonViewModel ValidationButtonViewModel
        {
            get { return _finalValidationButtonViewModel; }
            set { SetProperty(ref _finalValidationButtonViewModel, value); }
        }

        /// <summary>
        /// The order confirmation shown while ShowFinalValidation is set.
        /// </summary>
        public CommandSucceededViewModel CommandSucceededViewModel { get; set; }


        [ImportingConstructor]
        public MainScreenViewModel(ExportFactory<IUserModel> userFactory, IEventAggregator eventAggregator, IPrinter printer)
        {
            _userFactory = userFactory;
            EventAggregator = eventAggregator;

            // Read once for the bound property; Initialize reads the setting again through
            // GetMaximumUsers to decide how many zones to create.
            MaximumUsers = GetMaximumUsers();

            //Awesomium initialization
            var config = new Awesomium.Core.WebConfig
            {
                PluginsPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins")
            };
            // Plugins are looked up in a "plugins" folder under the application's base directory.
            Awesomium.Core.WebCore.Initialize(config);

            KeyboardViewModel = new VirtualKeyBoardViewModel();
            //UsersControl initialization
            Users = new List<IUserModel>();

            // On this first call the zone list is still null, so zones are created and loaded and
            // no cart event is published. The event subscriptions below come after it.
            Initialize();

            _showFinalValidation = false;
            _isCommandButtonVisible = false;

            // With Prism's default Subscribe, these handlers run on the publisher's thread.
            EventAggregator.GetEvent<AddToCartEvent>().Subscribe(OnAddToCart);
            EventAggregator.GetEvent<DeleteProductEvent>().Subscribe(OnDelete);
            EventAggregator.GetEvent<UserZoneStateChangedEvent>().Subscribe(OnStateChange);

            OpenAdminPanel = new DelegateCommand(OnOpenAdminPanel);
            CloseAdminPanel = new DelegateCommand(() => { ShowPanel = false; });
            OptionClicked = new DelegateCommand<AdminOptionModel>(OnOptionClicked);
            PasswordValidated = new DelegateCommand(OnPasswordValidated);
            ChangeLanguage = new DelegateCommand<CultureInfo>(OnChangeLanguage);
            OpenLanguagePanel = new DelegateCommand(OnOpenLanguagePanel);
            ValidationButtonViewModel = new FinalValidationButtonViewModel(eventAggregator);
            CommandSucceededViewModel = new CommandSucceededViewModel();

            // The shared CartManager receives the injected printer here.
            CartManager.GetInstance().Printer = printer;

            // Sorting by Order lists the options as License (1), Relancer (2), Quitter (3),
            // whatever order they are written in.
            Options = new List<AdminOptionModel>
            {
                new AdminOptionModel()
                {
                    Name = "Quitter",
                    Action = () =>
                    {
                        LogManager.GetCurrentClassLogger().Info("Exiting the application with the exit button");
                        Application.Current.Shutdown();
                    },

                    Order = 3,
                    Icon =
                        Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "ExitIcon")) as
                            StreamGeometry
                },
                new AdminOptionModel()
                {
                    Name = "Relancer",
                    Action = () =>
                    {
                        LogManager.GetCurrentClassLogger().Info("Application is restarted");
                        // Every zone is unloaded first. Initialize then reloads the same zones and
                        // publishes an empty cart, and the menu details are reset last.
                        Users.ForEach(u => u.Unload());
                        Initialize();
                        MenuDetailsManager.Reset();
                    },

                    Order = 2,
                    Icon =
                        Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "ResetIcon")) as
                            StreamGeometry
                },
                new AdminOptionModel()
                {
                    Name = "License",
                    Action = () =>
                    {
                        Users.ForEach(u => u.Unload());
                        Initialize();
                        MenuDetailsManager.Reset();
                    },

                    Order = 1,
                    Icon =
                        Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen),
                            "InfoLicenceIcon")) as StreamGeometry
                }
            }.OrderBy(option => option.Order).ToList();

            // Going through the property setter, rather than the field, also pushes the culture
            // back into LocalizeDictionary.
            CurrentCulture = LocalizeDictionary.Instance.Culture;
            Settings = SettingsService.GetFirstSettings();
            // Registered last, once Users and Cart exist, because the mediator handlers read both.
            RegisterToMediator();
        }

        public void RegisterToMediator()
        {
            // CommandValidated marks every zone whose Details hold cart items as Command, then
            // shows the final validation overlay.
            CommandMediator.Instance.Register((o) =>
            {
                // The zones holding items are the ones the order is sent for.
                Users.Where(u => u.Details.ItemsInCart != null).ToList().ForEach(u => u.Details.ZoneState = UserZoneState.Command);
                ShowFinalValidation = true;
            }, CommandMediator.ViewModelMessages.CommandValidated);

            CommandMediator.Instance.Register((o) =>
            {
                ShowFinalValidation = false;
            }, CommandMediator.ViewModelMessages.CommandNotEnded);

            CommandMediator.Instance.Register((o) =>
            {
                IsCommandButtonVisible = false;
            }, CommandMediator.ViewModelMessages.CommandCanceled);

            CommandMediator.Instance.Register((o) =>
            {
                IsCommandButtonVisible = true;
            }, CommandMediator.ViewModelMessages.CommandOnProgress);

            CommandMediator.Instance.Register((o) =>
            {
                ShowFinalValidation = false;
                // One feedback popup is published per zone in Command state, at that zone's
                // position. The message payload must be a boxed bool, since it is cast to the
                // printer-less flag.
                for (var i = 0; i < Users.Count; i++)
                {
                    if (Users[i].Details.ZoneState == UserZoneState.Command)
                    {
                        EventAggregator.GetEvent<PopupRequestedEvent>().Publish(new PopupRequestedEventArgs()
                        {
                            Position = Users[i].Position,
                            Popup = new ViewModels.User.FeedbackFinalValidationViewModel()
                            {
                                IsPrinterLessMode = (bool)o
                            }
                        });
                    }
                }
                IsCommandButtonVisible = false;
                // The order is sent: the table starts a new one; its emptied carts go out as a deletion.
                Users.Where(u => u.Details.ZoneState == UserZoneState.Command).ToList().ForEach(u => u.Details.ZoneState = UserZoneState.Maximized);
                // Clearing in place leaves the dictionary empty, so the Delete event that follows
                // carries an empty cart list.
                Cart.Clear();
                EventAggregator.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs() { Action = CartAction.Delete, Cart = Cart.ToList() });
            }, CommandMediator.ViewModelMessages.CommandEnded);
        }

        private void OnOpenLanguagePanel()
        {
            // The same command opens and closes the language panel.
            IsLanguageOpen = !IsLanguageOpen;
        }

        private void OnChangeLanguage(CultureInfo newCulture)
        {
            CurrentCulture = newCulture;
            IsLanguageOpen = false;
        }

        private void OnPasswordValidated()
        {
            // The password is the AdminPassword setting; without it nothing unlocks the panel.
            var testPassword = ConfigurationManager.AppSettings["AdminPassword"]?.ToSecureString();

            // Both sides are converted to byte arrays and compared with
            // PasswordHashing.SequenceEquals. Before anything is typed Password is null: wrong.
            if (Password != null && testPassword != null && PasswordHashing.SequenceEquals(Password.ToByteArray(), testPassword.ToByteArray()))
            {
                IsKeyboardVisible = false;
                IsPasswordWrong = false;
                return;
            }
            // Reached on a null or mismatched entry. The keyboard stays visible, so the user can
            // try again.
            IsPasswordWrong = true;
        }


        private void OnOptionClicked(AdminOptionModel option)
        {
            // The option's action runs before the panel closes. For Quitter, Shutdown is requested
            // before ShowPanel is cleared.
            option.Action();
            ShowPanel = false;
        }

        /// <summary>
        /// The first call creates GetMaximumUsers() zones with positions 1..n. Later calls reuse
        /// them, call Load again and publish the replaced, empty cart, which empties every zone's
        /// items.
        /// </summary>
        private void Initialize()
        {
            //CartManager
            this.Cart = new ConcurrentDictionary<int, List<IOrderable>>();

            //Usercontrol initialization
            if (users == null)
            {
                users = new List<IUserModel>();
                // The loop bound calls GetMaximumUsers again on every iteration rather than using
                // MaximumUsers.
                for (int i = 0; i < GetMaximumUsers(); i++)
                {
                    var user = _userFactory.CreateExport().Value;
                    // Positions are 1-based, so with four zones they are 1 to 4.
                    // AreMandatoryOptionsSelected and Option_PopupClosed rely on this when they
                    // index Users[position - 1].
                    user.Position = i + 1;
                    user.Load();
                    users.Add(user);
                }
                Users = users;
            }
            else
            {
                foreach (var user in users)
                {
                    user.Load();
                }
                // Cart is already the new empty dictionary at this point, so zones receive an
                // empty Delete update.
                EventAggregator.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs() { Action = CartAction.Delete, Cart = Cart.ToList() });
            }
        }

        private void OnOpenAdminPanel()
        {
            ShowPanel = true;
            IsKeyboardVisible = true;
        }

        /// <summary>
        /// Republishes only when a zone enters or leaves Ready, because Ready zones are left out of
        /// the published cart. For example, if zone 2 goes from Maximized to Ready, its items
        /// vanish from the published list; when it leaves Ready they come back.
        /// </summary>
        private void OnStateChange(UserZoneStateChangedEventArgs args)
        {
            if (args.NewState == UserZoneState.Ready ||
                args.OldState == UserZoneState.Ready)
            {
                EventAggregator.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs()
                {
                    Action = CartAction.Update,
                    Cart = this.Cart.Where(
                        kvp =>
                            this.Users.Single(u => u.Position == kvp.Key).Details.ZoneState != UserZoneState.Ready).ToList()
                });
            }
        }

        private void OnDelete(DeleteProductEventArgs args)
        {
            List<IOrderable> userCart;

            // If the position has no cart yet, nothing is removed or published.
            if (!Cart.TryGetValue(args.Position, out userCart))
            {
                return;
            }

            // Only the first item with a matching Id is taken, so two identical products are
            // removed one call at a time. When no Id matches, Remove gets null and normally
            // returns false, ending the method without publishing.
            var itemToRemove = userCart.FirstOrDefault(p => p.Id == args.ToDelete.Id);

            if (!userCart.Remove(itemToRemove))
            {
                return;
            }

            EventAggregator.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs()
            {
                Action = CartAction.Delete,
                Cart = this.Cart.Where(
                        kvp =>
                            this.Users.Single(u => u.Position == kvp.Key).Details.ZoneState != UserZoneState.Ready).ToList()
            });

            LogManager.GetCurrentClassLogger().Info("Product : {0} is removed from the cart", itemToRemove?.Names?.DefaultValue());
        }

        /// <summary>
        /// Completes the pending option selection exactly once per popup request. The handler
        /// detaches itself, and TrySetResult ignores any later completion.
        /// </summary>
        private void Option_PopupClosed(object sender, PopupClosedEventArgs e)
        {
            // Only a Validate close counts as the options being completed; any other close type
            // cancels the add.
            bool result = e.Type == PopupClosedType.Validate;
            // Positions start at 1 while the list starts at 0.
            Users[e.Position - 1].Option.PopupClosed -= Option_PopupClosed;
            _optionSelection.TrySetResult(result);
        }

        /// <summary>
        /// Waits for mandatory options, adds the product to its zone's cart, then publishes the Add
        /// update. It then sends CommandOnProgress, whose handler registered above makes the
        /// command button visible.
        /// </summary>
        private async void OnAddToCart(AddToCartEventArgs args)
        {
            var product = args.Product;

            // Waits for the option popup when needed; if it is not closed with Validate, the product
            // is dropped.
            if (!await AreMandatoryOptionsSelected(product as ProductModel, args.Position))
            {
                return;
            }

            // The first product for a position goes in as-is. Later ones are appended as Copy(),
            // and the existing list is mutated and returned. For example, two adds at position 2
            // give [product, product.Copy()].
            this.Cart.AddOrUpdate(args.Position, new List<IOrderable> { product }, (pos, items) =>
            {
                items.Add(product.Copy());
                return items;
            });

            // Like the other handlers, only carts of zones not in Ready are sent.
            EventAggregator.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs()
            {
                Action = CartAction.Add,
                Cart = this.Cart.Where(
                        kvp =>
                            this.Users.Single(u => u.Position == kvp.Key).Details.ZoneState != UserZoneState.Ready).ToList()
            });

            LogManager.GetCurrentClassLogger().Info("Product : {0} is added to the cart", product.Names.DefaultValue());

            CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandOnProgress, null);
        }

        /// <summary>
        /// Returns true at once when the product is not a ProductModel (the cast yields null) or
        /// has no unselected mandatory options. Otherwise it hands the product to the zone's option
        /// popup, requests that popup and waits for Option_PopupClosed. Only one pending selection
        /// is tracked, held in _optionSelection.
        /// </summary>
        private async Task<bool> AreMandatoryOptionsSelected(ProductModel product, int position)
        {
            if (product != null && product.HasUnselectedMandatoryOptions())
            {
                _optionSelection = new TaskCompletionSource<bool>();

                // Same indexing as Option_PopupClosed: positions start at 1.
                Users[position - 1].Option.Payload = product;

                Users[position - 1].Option.PopupClosed += Option_PopupClosed;
                EventAggregator.GetEvent<PopupRequestedEvent>().Publish(new PopupRequestedEventArgs()
                {
                    Position = position,
                    Popup = Users[position - 1].Option
                });
                return await _optionSelection.Task;
            }

            return true;
        }

        private int GetMaximumUsers()
        {
            var maximumUsersStr = ConfigurationManager.AppSettings["MaximumUsers"];
            int maximumUsers;

            // Examples: "3" gives 3, "0" gives 0 zones, while "6", "-1", "abc" or a missing key
            // all give 4.
            if (!int.TryParse(maximumUsersStr, out maximumUsers) || maximumUsers < 0 || maximumUsers > MAX_USERS)
            {
                maximumUsers = MAX_USERS; // défaut
                LogManager.GetCurrentClassLogger().Info("The MaximumUsers variable is not found in the configuration file or is badly formatted");
            }

            return maximumUsers;
        }

    }
}
