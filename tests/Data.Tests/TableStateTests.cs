/*
 * Checks the per-table state holders: the page journal, the cart and zone state, and the set-meal
 * details are each kept per table number. Asking again for the same number returns the same
 * instance. Those instances outlive a single test, so each test uses its own numbers (1–2, 11–12,
 * 21–22).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Navigation.Models;
using Xunit;

namespace Data.Tests
{
    public class TableStateTests
    {
        [Fact]
        public void EachTableKeepsItsOwnJournal()
        {
            var journal = JournalManager.GetInstance(1);
            journal.AddPage(new Route("MenuHome"));
            journal.AddPage(new Route("ItemsList"));

            // Table 2's journal is empty, so the pages added to table 1 did not leak into it.
            Assert.False(JournalManager.GetInstance(2).CanGoBack());
            // Peek returns the last page added without removing it, so the next GetPreviousPage
            // returns the same page. Pages then come back last in, first out until the empty
            // journal throws.
            Assert.Equal("ItemsList", journal.PeekPreviousPage().Name);
            Assert.Equal("ItemsList", journal.GetPreviousPage().Name);
            Assert.Equal("MenuHome", journal.GetPreviousPage().Name);
            Assert.Throws<InvalidOperationException>(() => journal.GetPreviousPage());
            Assert.Throws<ArgumentNullException>(() => journal.AddPage(null));
        }

        [Fact]
        public void EachTableKeepsItsOwnCartAndZoneState()
        {
            var first = UserDetailsManager.GetInstance(11);
            var second = UserDetailsManager.GetInstance(12);
            var changes = new List<StateChangedEventArgs>();
            first.StateChanged += (s, e) => changes.Add(e);

            first.Cart = new List<KeyValuePair<int, List<IOrderable>>> { new KeyValuePair<int, List<IOrderable>>(1, new List<IOrderable> { new ProductModel { Id = 10 } }) };
            first.ZoneState = UserZoneState.Maximized;
            // UpdateStatuses takes no table number and sets the status of every table, which is
            // why the second table shows Validated.
            UserDetailsManager.UpdateStatuses(OrderStatus.Validated);

            Assert.Same(first, UserDetailsManager.GetInstance(11));
            Assert.Empty(second.Cart);
            // Single shows that setting Cart raised no StateChanged; only the zone change did.
            Assert.Equal(UserZoneState.Maximized, changes.Single().NewState);
            Assert.Equal(OrderStatus.Validated, second.Status);
        }

        [Fact]
        public void EachTableComposesItsOwnSetMeal()
        {
            // The menus come from the catalogue, and this class has no constructor that seeds it,
            // so it is filled here.
            CatalogueDatabase.EnsureFilled();
            var first = MenuDetailsManager.GetMenuDetails(21);
            first.LastMenu = first.Menus.Single();

            Assert.Null(MenuDetailsManager.GetMenuDetails(22).LastMenu);
            // Each table gets its own copy of the menu, so choosing one on table 21 leaves table
            // 22 untouched.
            Assert.NotSame(first.Menus.Single(), MenuDetailsManager.GetMenuDetails(22).Menus.Single());
            Assert.Same(first, MenuDetailsManager.GetMenuDetails(21));
            MenuDetailsManager.Reset();
            Assert.Null(MenuDetailsManager.GetMenuDetails(21).LastMenu);
        }
    }
}
