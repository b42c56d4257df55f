/*
 * Prism event asking to remove one IOrderable from the cart at a given screen position.
 */
using Selrolio.Data.Configuration.Contracts;
using Prism.Events;

namespace Selrolio.Data.Order.Events
{
    public class DeleteProductEventArgs
    {
        public int Position { get; set; }
        public IOrderable ToDelete { get; set; }
    }

    public class DeleteProductEvent : PubSubEvent<DeleteProductEventArgs> { }
}
