/*
 * Prism event carrying a product and the MenuUpdateAction to apply to it at a given screen
 * position.
 */
using Selrolio.Data.Configuration.Models;
using Prism.Events;

namespace Selrolio.Data.Order.Events
{
    public class UpdateMenuEventArgs
    {
        public int Position { get; set; }
        public ProductModel Product { get; set; }
        public MenuUpdateAction Action { get; set; }
    }

    public class UpdateMenuEvent : PubSubEvent<UpdateMenuEventArgs> { }
}
