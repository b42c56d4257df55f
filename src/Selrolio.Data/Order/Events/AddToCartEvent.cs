/*
 * Prism event asking to add an IOrderable product to the cart at a given screen position.
 */
using Selrolio.Data.Configuration.Contracts;
using Prism.Events;

namespace Selrolio.Data.Order.Events
{
    public class AddToCartEventArgs
    {
        public int Position { get; set; }
        public IOrderable Product { get; set; }
    }

    public class AddToCartEvent : PubSubEvent<AddToCartEventArgs> { }
}
