/*
 * Drives the table's ordering view models through a Table helper with two positions, calling
 * non-public handlers by name with Table.Call. The tests check navigation paths, popups,
 * per-position carts, the command button and printed receipts. In the data these tests use,
 * product 10 is a burger whose single option must be chosen, category 2 lists product 11, and the
 * set meal "Menu midi" takes 10 and 11 for a price of 12.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Norbezo.Extensions;
using Selrolio.Core;
using Selrolio.Core.ViewModels.Menu;
using Selrolio.Core.ViewModels.Menu.Popups;
using Selrolio.Core.ViewModels.UiElements;
using Selrolio.Core.ViewModels.User;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Models;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace Selrolio.Tests
{
    /// <summary>
    /// The main-screen jobs (M1-M33 of shared/jobs.md) at a table of two positions. The tests share
    /// the program's singletons (cart manager, mediator, per-position details and journals), so
    /// they run one after the other.
    /// </summary>
    [Collection("Table")]
    public class OrderingTests
    {
        [Fact]
        public void CategoriesSubCategoriesItemDetailsBackAndHome()
        {
            var t = new Table();
            var zone = t.Zone(1);
            // The home view model is built apart from the zone and given the table's events and
            // position 1, so its category selection moves zone 1 only, while zone 2 stays on
            // MenuHome.
            var home = Table.New<MenuHomeViewModel>();
            home.EventAggregator = t.Events;
            home.Position = 1;

            Table.Call(zone, "OnActivateOrGoHome");
            // Activating the zone maximises it before any navigation.
            Assert.Equal(UserZoneState.Maximized, zone.Details.ZoneState);
            home.OnCategorySelected(CategoryService.GetCategoryById(1));
            Assert.Equal("ItemsList?id=1", zone.CurrentView.Page.FullPath);
            Assert.Equal("MenuHome", t.Zone(2).CurrentView.Page.FullPath);

            // "Plats" holds no item of its own: its first sub-category is shown.
            var list = t.ItemsList(1, 1);
            Assert.Equal("Burgers", list.Subcategories.Single().Names.Single().Text);
            Assert.Same(list.Subcategories.Single(), list.CurrentSubcategory);
            // Opens the item page for the list's single product.
            Table.Call(list, "OnDetailsClicked", list.Products.Single());

            var details = Assert.IsType<ItemDetailsViewModel>(zone.CurrentView);
            Assert.Equal("Burger", details.Product.Names.Single().Text);
            // The item page keeps the sub-category as its category, while the side list still
            // highlights the parent, Plats.
            Assert.Equal("Burgers", details.CurrentCategory.Names.Single().Text);
            Assert.Equal("Plats", ((CategoryModel)t.SideList.SelectedCategory).Names.Single().Text);
            Assert.False(details.IsInMenuMode);
            details.ChangeInfo.Execute(details.Infos.Single());
            Assert.Equal("Desc.", details.CurrentInfo.Key);

            // Going back returns to the items list, not to home.
            Table.Call(zone, "OnGoBack");
            Assert.Equal("ItemsList?id=1", zone.CurrentView.Page.FullPath);
            // The side list's first category leads to the set-meal page instead of an items list.
            home.OnCategorySelected(t.SideList.AllCategories.First());
            Assert.IsType<MenusPageViewModel>(zone.CurrentView);
            // Activating a zone that is already active sends it home.
            Table.Call(zone, "OnActivateOrGoHome");
            Assert.Equal("MenuHome", zone.CurrentView.Page.FullPath);
        }

        [Fact]
        public void MandatoryOptionMissingThenGivenAddsTheItemWhichIsRemovedAgain()
        {
            var t = new Table();
            var zone = t.Zone(2);
            t.Navigate(2, new Route("ItemDetails", 10));
            var details = Assert.IsType<ItemDetailsViewModel>(zone.CurrentView);

            // A product whose mandatory option is unchosen opens the zone's Option popup instead
            // of being added, and validation stays disabled until a value is picked.
            details.AddToCart.Execute(null);
            var popup = Assert.IsType<OptionSelectionViewModel>(zone.CurrentPopup);
            Assert.Same(zone.Option, popup);
            Assert.False(popup.ValidateOptions.CanExecute(null));
            // Closing without a choice adds nothing and keeps the command button hidden.
            popup.ClosePopup.Execute(null);
            Assert.Null(zone.CurrentPopup);
            Assert.Empty(t.Cart(2));
            Assert.False(t.Screen.IsCommandButtonVisible);

            details.AddToCart.Execute(null);
            // Choosing the first value enables validation. Validating adds the burger with that
            // value selected, to position 2's cart only.
            popup.UpdateOptions.Execute(popup.Payload.Options.Single().Values.First());
            Assert.True(popup.ValidateOptions.CanExecute(null));
            popup.ValidateOptions.Execute(null);
            var burger = Assert.IsType<ProductModel>(Assert.Single(t.Cart(2)));
            Assert.True(burger.Options.Single().Values.First().IsSelected);
            Assert.Empty(t.Cart(1));
            Assert.Equal(1, zone.Details.ItemsInCart);
            // A position with an empty cart shows null, not 0.
            Assert.Null(t.Zone(1).Details.ItemsInCart);
            Assert.True(t.Screen.IsCommandButtonVisible);

            // The last item gone, the validation button hides again.
            details.RemoveFromCart.Execute(null);
            Assert.Empty(t.Cart(2));
            Assert.Null(zone.Details.ItemsInCart);
            Assert.False(t.Screen.IsCommandButtonVisible);
        }

        [Fact]
        public void SetMealComposedChangedFromTheItemPageAndValidated()
        {
            var t = new Table();
            var zone = t.Zone(2);
            t.Navigate(2, new Route("MenusPage"));
            var menus = Assert.IsType<MenusPageViewModel>(zone.CurrentView);
            // The current slot is kept so the test can later check that the same slot comes back.
            var burgers = menus.CurrentCombinationDetails;
            Assert.Equal("Menu midi", menus.CurrentMenu.Names.Single().Text);
            // Validation stays disabled while a slot is empty.
            Assert.False(menus.ValidateMenu.CanExecute(null));

            // Adding the slot's burger asks for its option first; validating the popup fills the
            // slot with product 10.
            menus.AddToMenu.Execute(menus.Products.Single());
            var popup = Assert.IsType<OptionSelectionViewModel>(zone.CurrentPopup);
            popup.UpdateOptions.Execute(popup.Payload.Options.Single().Values.Last());
            popup.ValidateOptions.Execute(null);
            Assert.Equal(10, burgers.SelectedProducts.Single().Id);

            // Removed from its item page, the burger leaves the slot and the set meal comes back.
            menus.DetailsClicked.Execute(burgers.SelectedProducts.Single());
            var details = Assert.IsType<ItemDetailsViewModel>(zone.CurrentView);
            // Opened from the set meal, the item page is in menu mode and not in add mode, so
            // removing acts on the slot.
            Assert.True(details.IsInMenuMode);
            Assert.False(details.IsAddMode);
            details.RemoveFromCart.Execute(null);
            Assert.Empty(burgers.SelectedProducts);
            menus = Assert.IsType<MenusPageViewModel>(zone.CurrentView);
            Assert.Same(burgers, menus.CurrentCombinationDetails);

            // The option value is already selected on the product, so adding it opens no popup.
            var chosen = ProductService.GetProductById(10);
            chosen.Options.Single().Values.First().IsSelected = true;
            menus.AddToMenu.Execute(chosen);
            Assert.Null(zone.CurrentPopup);
            // Moves to the last slot and fills it with product 11, which enables validation.
            menus.CategoryClicked.Execute(menus.CurrentCombination.Details.Last());
            menus.AddToMenu.Execute(ProductService.GetProductById(11));
            Assert.True(menus.ValidateMenu.CanExecute(null));
            menus.ValidateMenu.Execute(null);

            // Validating puts one MenuModel in the cart holding 10 then 11 at the meal price of
            // 12, empties every slot and shows the validation popup.
            var meal = Assert.IsType<MenuModel>(Assert.Single(t.Cart(2)));
            Assert.Equal(new[] { 10, 11 }, meal.SelectedProducts.Select(p => p.Id));
            Assert.Equal(12, meal.Price);
            Assert.Empty(menus.CurrentCombination.Details.SelectMany(d => d.SelectedProducts));
            var validated = Assert.IsType<MenuValidationViewModel>(zone.CurrentPopup);
            // The zone's own close leaves this popup open; only the popup's close command
            // dismisses it, after which the zone shows items list 2.
            Table.Call(zone, "OnClosePopup");
            Assert.Same(validated, zone.CurrentPopup);
            validated.ClosePopup.Execute(null);
            Assert.Null(zone.CurrentPopup);
            Assert.Equal("ItemsList?id=2", zone.CurrentView.Page.FullPath);
        }

        [Fact]
        public void ASetMealSlotOfQuantityZeroTakesNoItem()
        {
            var t = new Table();
            t.Navigate(1, new Route("MenusPage"));
            var menus = Assert.IsType<MenusPageViewModel>(t.Zone(1).CurrentView);
            // A slot whose quantity is zero must take no item.
            menus.CurrentCombinationDetails.Quantity = 0;
            // An error of the add is posted to the UI thread, where it would stop the program.
            var ui = new UiThread();
            // The collecting context is set only around the add and cleared right after, so it
            // never outlives this step.
            SynchronizationContext.SetSynchronizationContext(ui);
            menus.AddToMenu.Execute(ProductService.GetProductById(11));
            SynchronizationContext.SetSynchronizationContext(null);
            Assert.Empty(ui.Posted);
            Assert.Empty(menus.CurrentCombinationDetails.SelectedProducts);
        }

        /// <summary>
        /// Records posted states instead of running them, so anything posted to the UI shows up as
        /// an entry.
        /// </summary>
        private class UiThread : SynchronizationContext
        {
            public readonly List<object> Posted = new List<object>();
            public override void Post(SendOrPostCallback d, object state) => Posted.Add(state);
        }

        [Fact]
        public void SummaryOfAllTablesThenOrderValidatedCancelledSentAndConfirmed()
        {
            var t = new Table();
            // Puts every position into Ordering before the cart actions.
            UserDetailsManager.UpdateStatuses(OrderStatus.Ordering);
            var starters = t.ItemsList(1, 2);
            // Trace: position 1 adds, removes and adds again, ending with one product 11; position
            // 2 adds once and removes once, ending empty.
            Table.Call(starters, "OnAddToCart", starters.Products.Single());
            Table.Call(t.ItemsList(2, 2), "OnAddToCart", starters.Products.Single());
            Table.Call(starters, "OnRemoveFromCart", starters.Products.Single());
            Table.Call(starters, "OnAddToCart", starters.Products.Single());
            Table.Call(t.ItemsList(2, 2), "OnRemoveFromCart", starters.Products.Single());
            Assert.True(t.Screen.IsCommandButtonVisible);

            // Opened from zone 2, the summary still lists every position, its own first (keys 2
            // then 1): its own cart is empty and position 1 holds product 11.
            Table.Call(t.Zone(2), "OnCartClicked");
            var summary = Assert.IsType<SummaryValidationViewModel>(t.Zone(2).CurrentView);
            Assert.Equal(new[] { 2, 1 }, summary.Cart.Select(c => c.Key));
            Assert.Empty(summary.MyCart);
            Assert.Equal(11, summary.Cart.Last().Value.Single().Id);

            // Final validation shows the confirmation, putting position 1 in the Command state and
            // closing position 2.
            t.Screen.ValidationButtonViewModel.FinalValidationCommand.Execute(null);
            Assert.True(t.Screen.ShowFinalValidation);
            Assert.Equal(UserZoneState.Command, t.Zone(1).Details.ZoneState);
            Assert.Equal(UserZoneState.Closed, t.Zone(2).Details.ZoneState);
            // Cancelling hides the confirmation and prints nothing.
            t.Screen.CommandSucceededViewModel.CancelCommand.Execute(null);
            Assert.False(t.Screen.ShowFinalValidation);
            Assert.Empty(t.Receipts.Printed);

            // Sending reopens the confirmation. Accepting prints one receipt with every position's
            // cart, sets all zones to Sent and hides the command button.
            summary.SendOrder.Execute(null);
            Assert.True(t.Screen.ShowFinalValidation);
            t.Screen.CommandSucceededViewModel.AcceptCommand.Execute(null);
            var receipt = Assert.Single(t.Receipts.Printed);
            Assert.Equal(11, receipt.Cart.Single(c => c.Key == 1).Value.Single().Id);
            Assert.Empty(receipt.Cart.Single(c => c.Key == 2).Value);
            Assert.All(t.Zones, z => Assert.Equal(OrderStatus.Sent, z.Details.Status));
            Assert.False(t.Screen.ShowFinalValidation);
            Assert.False(t.Screen.IsCommandButtonVisible);

            // Only position 1 gets the feedback popup, and like the validation popup it ignores
            // the zone's own close.
            var feedback = Assert.IsType<FeedbackFinalValidationViewModel>(t.Zone(1).CurrentPopup);
            Assert.Null(t.Zone(2).CurrentPopup);
            Table.Call(t.Zone(1), "OnClosePopup");
            Assert.Same(feedback, t.Zone(1).CurrentPopup);
            feedback.ClosePopup.Execute(null);
            Assert.Null(t.Zone(1).CurrentPopup);

            // The table's next order holds only what was added since, and only its zone answers.
            Table.Call(t.ItemsList(2, 2), "OnAddToCart", starters.Products.Single());
            // The next receipt holds only position 2's new product 11, and position 1, which added
            // nothing, gets no popup.
            summary.SendOrder.Execute(null);
            t.Screen.CommandSucceededViewModel.AcceptCommand.Execute(null);
            var next = t.Receipts.Printed.Last().Cart.Single();
            Assert.Equal(2, next.Key);
            Assert.Equal(11, next.Value.Single().Id);
            Assert.Null(t.Zone(1).CurrentPopup);
        }

        [Fact]
        public void RestartEmptiesTheTableAndTheNextOrderHoldsOnlyWhatFollows()
        {
            var t = new Table();
            // Position 2 adds an item and opens an item page, so the restart has a cart, a visible
            // button and a non-home page to clear.
            var starters = t.ItemsList(2, 2);
            Table.Call(starters, "OnAddToCart", starters.Products.Single());
            Assert.True(t.Screen.IsCommandButtonVisible);
            t.Navigate(2, new Route("ItemDetails", 11));

            // The admin panel's Relancer option.
            t.Zones.ForEach(z => z.Unload());
            // Unloading every zone, re-running the screen's Initialize and resetting the menu
            // details together clear the carts and counters and send zones home.
            Table.Call(t.Screen, "Initialize");
            MenuDetailsManager.Reset();
            Assert.False(t.Screen.IsCommandButtonVisible);
            Assert.Null(t.Zone(2).Details.ItemsInCart);
            // Back on the home page, without the item page's category list.
            Assert.Equal("MenuHome", t.Zone(2).CurrentView.Page.FullPath);
            Assert.Null(t.Zone(2).StickyPanel);

            Table.Call(t.ItemsList(1, 2), "OnAddToCart", starters.Products.Single());
            Table.Call(t.Zone(1), "OnCartClicked");
            ((SummaryValidationViewModel)t.Zone(1).CurrentView).SendOrder.Execute(null);
            t.Screen.CommandSucceededViewModel.AcceptCommand.Execute(null);
            // After the restart only position 1's new item is ordered, so the single receipt has
            // one cart, keyed 1.
            Assert.Equal(1, Assert.Single(Assert.Single(t.Receipts.Printed).Cart).Key);
        }

        [Fact]
        public void AdTouchedOpensItsWebPageAdClosedAndAboutPage()
        {
            var t = new Table();
            var zone = t.Zone(1);
            // ShowAds is false here: the zones load without an ad. They get one as with ShowAds on.
            Assert.All(t.Zones, z => Assert.Null(z.CurrentAd));
            // Picks an ad for each zone directly; with this data zone 1 gets the ad titled Pub.
            t.Zones.ForEach(z => z.CurrentAd = z.SelectRandomAd());
            Assert.Equal("Pub", zone.CurrentAd.Title);

            ((FullscreenAdViewModel)zone.AdViewModel).MediaTouched.Execute(zone.CurrentAd.Url);
            // Touching the ad opens its URL in an external web page, uses the session data path
            // data-1 in zone 1 and removes the ad.
            var web = Assert.IsType<ExternalWebAppViewModel>(zone.CurrentView);
            Assert.Equal("http://127.0.0.1/pub", web.WebView.Source.AbsoluteUri);
            Assert.Equal("data-1", web.Session.DataPath);
            Assert.Null(zone.CurrentAd);
            // Going back leaves the web page before the next steps.
            Table.Call(zone, "OnGoBack");

            ((FullscreenAdViewModel)t.Zone(2).AdViewModel).Close.Execute(null);
            // Closing zone 2's ad removes it and leaves that zone on its home page.
            Assert.Null(t.Zone(2).CurrentAd);
            Assert.Equal("MenuHome", t.Zone(2).CurrentView.Page.FullPath);

            t.Navigate(1, new Route(PageName.About));
            // PageName.About leads to the about page, whose single text is "A propos".
            var about = Assert.IsType<AboutViewModel>(zone.CurrentView);
            Assert.Equal("A propos", about.Texts.Single().Text);
        }

        [Fact]
        public void AdminPasswordWrongThenRightAndLanguage()
        {
            var screen = Table.New<MainScreenViewModel>();
            // LocalizeDictionary is process-wide, so the culture is saved and put back through the
            // screen after the switch to en-GB.
            var culture = LocalizeDictionary.Instance.Culture;
            Table.Call(screen, "OnOpenLanguagePanel");
            Assert.True(screen.IsLanguageOpen);
            Table.Call(screen, "OnChangeLanguage", new CultureInfo("en-GB"));
            Assert.Equal("en-GB", LocalizeDictionary.Instance.Culture.Name);
            Assert.False(screen.IsLanguageOpen);
            screen.CurrentCulture = culture;

            Table.Call(screen, "OnOpenAdminPanel");
            // Opening the admin panel shows the password panel together with the keyboard.
            Assert.True(screen.ShowPanel && screen.IsKeyboardVisible);

            Table.Call(screen, "OnPasswordValidated"); // Enter before typing
            Assert.True(screen.IsPasswordWrong);
            // Both an empty password and "b" are wrong, and the keyboard stays up after a wrong
            // try.
            screen.Password = "b".ToSecureString();
            Table.Call(screen, "OnPasswordValidated");
            Assert.True(screen.IsPasswordWrong);
            Assert.True(screen.IsKeyboardVisible);
            // "a" is accepted: the wrong flag clears and the keyboard hides.
            screen.Password = "a".ToSecureString();
            Table.Call(screen, "OnPasswordValidated");
            Assert.False(screen.IsPasswordWrong);
            Assert.False(screen.IsKeyboardVisible);
        }
    }
}
