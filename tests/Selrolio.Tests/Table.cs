using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Prism.Events;
using Selrolio.Core;
using Selrolio.Core.Cart;
using Selrolio.Core.Mediator;
using Selrolio.Core.ViewModels.Buttons;
using Selrolio.Core.ViewModels.Menu;
using Selrolio.Core.ViewModels.Menu.Popups;
using Selrolio.Core.ViewModels.UiElements;
using Selrolio.Core.ViewModels.User;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Base;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Navigation.Models;
using Selrolio.Data.Order.Events;
using Selrolio.Data.Printing.Contracts;
using Selrolio.Data.Printing.Models;

namespace Selrolio.Tests
{
    /// <summary>
    /// The main screen with two table positions joined as the program joins them: MEF parts of
    /// Selrolio.Core and Selrolio.Data, one event aggregator, the shared cart manager and mediator,
    /// the catalogue in the file database. Mono has no PresentationFramework, so what touches it is
    /// replaced: the main screen and the zones are made without their constructors (which look up
    /// theme icons through Application.Current) and get the constructors' subscriptions here; the
    /// pages that list every category (CategoryService.GetCategories reads the set-meal icon the same
    /// way) are made without constructors by the tests, and stand-in pages take their page names in
    /// navigation; the side list of categories holds the categories GetCategories gives; the
    /// receipt printer (System.Printing) is a printer that keeps what it is given.
    /// </summary>
    public sealed class Table
    {
        private static readonly Type[] Replaced = { typeof(MenuHomeViewModel), typeof(ItemsListViewModel), typeof(ListCategoriesViewModel) };
        private static readonly Lazy<Type[]> Parts = new Lazy<Type[]>(() => new[] { typeof(MainScreenViewModel).Assembly, typeof(MenuPage).Assembly }
            .SelectMany(StartTests.LoadableTypes).Where(t => !Replaced.Contains(t)).Concat(new[] { typeof(HomePage), typeof(ListPage) }).ToArray());

        public readonly EventAggregator Events;
        public readonly MainScreenViewModel Screen;
        public readonly List<UserZoneViewModel> Zones = new List<UserZoneViewModel>();
        public readonly ListCategoriesViewModel SideList;
        public readonly Printer Receipts = new Printer();

        public class Printer : IPrinter
        {
            public readonly List<PrintingArgs> Printed = new List<PrintingArgs>();
            public bool PrintReceipt(PrintingArgs info) { Printed.Add(info); return true; }
        }

        public class StandInPage : MenuPage
        {
            public override Route Page { get; set; }
            public override void Init() { }
        }

        [Export(typeof(IMenuPage)), ExportMetadata("Name", "MenuHome"), PartCreationPolicy(CreationPolicy.NonShared)]
        public class HomePage : StandInPage { }

        [Export(typeof(IMenuPage)), ExportMetadata("Name", "ItemsList"), PartCreationPolicy(CreationPolicy.NonShared)]
        public class ListPage : StandInPage { }

        public Table()
        {
            // The handlers run where they are published, as on the program's one UI thread.
            SynchronizationContext.SetSynchronizationContext(null);
            global::Data.Tests.CatalogueDatabase.EnsureFilled();
            MenuDetailsManager.Reset();
            // The mediator answers this table only, as the program's one screen and cart manager:
            // those of earlier tables are dropped from it.
            ((System.Collections.IDictionary)typeof(CommandMediator).GetField("_callbacks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CommandMediator.Instance)).Clear();
            typeof(CartManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Events = new EventAggregator();
            var container = new CompositionContainer(new TypeCatalog(Parts.Value));
            container.ComposeExportedValue<IEventAggregator>(Events);
            SideList = New<ListCategoriesViewModel>();
            SideList.AllCategories = new List<ICategory> { new MenuCategoryModel { Names = new List<LocalizedTextModel>() }, CategoryService.GetCategoryById(2), CategoryService.GetCategoryById(1) };
            container.ComposeExportedValue(SideList);

            Screen = New<MainScreenViewModel>();
            Screen.EventAggregator = Events;
            Screen.Cart = new ConcurrentDictionary<int, List<IOrderable>>();
            Screen.Settings = SettingsService.GetFirstSettings();
            for (var position = 1; position <= 2; position++)
            {
                var zone = New<UserZoneViewModel>();
                zone.EventAggregator = Events;
                zone.Position = position;
                container.SatisfyImportsOnce(zone);
                Subscribe<NavigationRequestedEvent, NavigationRequestedEventArgs>(zone, "OnNavigationRequested", a => a.Position == zone.Position);
                Subscribe<PopupRequestedEvent, PopupRequestedEventArgs>(zone, "OnPopupRequested", a => a.Position == zone.Position);
                Subscribe<AdsEvent, AdsEventArgs>(zone, "OnAdsEvent", a => a.Position == zone.Position);
                Subscribe<CartUpdatedEvent, CartUpdatedEventArgs>(zone, "OnCartUpdated", null);
                zone.Ads = AdsService.GetAds().ToList();
                zone.Load();
                Zones.Add(zone);
            }
            Screen.Users = Zones.Cast<IUserModel>().ToList();
            // Initialize keeps the zones it made for a restart.
            typeof(MainScreenViewModel).GetField("users", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Screen, Screen.Users);
            Subscribe<AddToCartEvent, AddToCartEventArgs>(Screen, "OnAddToCart", null);
            Subscribe<DeleteProductEvent, DeleteProductEventArgs>(Screen, "OnDelete", null);
            Subscribe<UserZoneStateChangedEvent, UserZoneStateChangedEventArgs>(Screen, "OnStateChange", null);
            Screen.ValidationButtonViewModel = new FinalValidationButtonViewModel(Events);
            Screen.CommandSucceededViewModel = new CommandSucceededViewModel();
            CartManager.GetInstance().Printer = Receipts;
            Screen.RegisterToMediator();
            // The carts of earlier tables are gone from the zones' shared details.
            Events.GetEvent<CartUpdatedEvent>().Publish(new CartUpdatedEventArgs { Cart = new List<KeyValuePair<int, List<IOrderable>>>() });
        }

        public static T New<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        public static object Call(object target, string method, params object[] args)
            => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        private void Subscribe<TEvent, TArgs>(object target, string method, Predicate<TArgs> filter) where TEvent : PubSubEvent<TArgs>, new()
        {
            var handler = (Action<TArgs>)Delegate.CreateDelegate(typeof(Action<TArgs>), target, method);
            Events.GetEvent<TEvent>().Subscribe(handler, ThreadOption.UIThread, false, filter);
        }

        public UserZoneViewModel Zone(int position) => Zones[position - 1];

        public List<IOrderable> Cart(int position) => Screen.Cart.TryGetValue(position, out var items) ? items : new List<IOrderable>();

        public void Navigate(int position, Route route)
            => Events.GetEvent<NavigationRequestedEvent>().Publish(new NavigationRequestedEventArgs { Position = position, Destination = route });

        /// <summary>
        /// The items list of a category, as the zone shows it after its constructor.
        /// </summary>
        public ItemsListViewModel ItemsList(int position, int categoryId)
        {
            var list = New<ItemsListViewModel>();
            list.EventAggregator = Events;
            list.Categories = SideList;
            list.AllCategories = new System.Collections.ObjectModel.ObservableCollection<CategoryModel>(SideList.AllCategories.OfType<CategoryModel>());
            list.Position = position;
            list.Page = new Route("ItemsList", categoryId);
            list.Init();
            return list;
        }
    }
}
