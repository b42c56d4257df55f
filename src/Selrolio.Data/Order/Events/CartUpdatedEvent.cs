/*
 * Prism event announcing a cart change: the CartAction taken and the whole cart as integer-keyed
 * lists of items, the same shape PrintingArgs.Cart uses.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Contracts;
using Prism.Events;

namespace Selrolio.Data.Order.Events
{
    public class CartUpdatedEventArgs
    {
        public CartAction Action { get; set; }
        public List<KeyValuePair<int, List<IOrderable>>> Cart { get; set; }
    }

    public class CartUpdatedEvent : PubSubEvent<CartUpdatedEventArgs> { }
}
