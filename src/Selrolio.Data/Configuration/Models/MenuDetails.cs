/*
 * Caches menu data per position: MenuDetails keeps a position's menus plus the last menu,
 * combination and detail used and an event subscription token, and MenuDetailsManager builds one
 * lazily on first request.
 */
using Selrolio.Data.Configuration.Services;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Configuration.Models
{
    public class MenuDetails
    {
        public List<MenuModel> Menus { get; set; }
        public MenuModel LastMenu { get; set; }
        public MenuCombinationModel LastMenuCombination { get; set; }
        public CombinationDetailsModel LastCombinationDetails { get; set; }
        public SubscriptionToken Token { get; set; }
    }

    public static class MenuDetailsManager
    {
        private static Dictionary<int, MenuDetails> _menuDetailsSave = new Dictionary<int, MenuDetails>();

        /// <summary>
        /// Swapping in a new dictionary drops every cached entry, so the next GetMenuDetails
        /// reloads menus.
        /// </summary>
        public static void Reset()
        {
            _menuDetailsSave = new Dictionary<int, MenuDetails>();
        }

        public static MenuDetails GetMenuDetails(int position)
        {
            // Highlighted menus come first, because descending order on a bool puts true before
            // false; the rest keep the service's order.
            if (!_menuDetailsSave.ContainsKey(position))
            {
                // Stored once the menus are loaded, so a failed load is not kept.
                _menuDetailsSave.Add(position, new MenuDetails { Menus = MenuService.GetMenus().OrderByDescending(m => m.IsHighlighted).ToList() });
            }

            return _menuDetailsSave[position];
        }
    }
}
