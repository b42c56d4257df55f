/*
 * Keeps the current carts in one lazily created instance and prints them as a receipt whenever the
 * mediator broadcasts CommandEnded, then marks the user statuses as sent. Each cart update
 * replaces the stored list, and a delete that leaves every cart empty broadcasts CommandCanceled.
 */
using Selrolio.Core.Mediator;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Printing.Contracts;
using Selrolio.Data.Printing.Models;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Core.Cart
{
    public class CartManager
    {
        private static CartManager _instance;
        private IPrinter _printer;
        private List<KeyValuePair<int, List<IOrderable>>> _carts;

        public List<KeyValuePair<int, List<IOrderable>>> Carts
        {
            get { return _carts; }
            set { _carts = value; }
        }

        public IPrinter Printer
        {
            get { return _printer; }
            set { _printer = value; }
        }

        private CartManager()
        {
            // Each CommandEnded message received by this registration runs SendOrder.
            CommandMediator.Instance.Register(
                o => SendOrder(),
                CommandMediator.ViewModelMessages.CommandEnded
                );
        }

        public static CartManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CartManager();
            }
            return _instance;
        }

        /// <summary>
        /// Printer must be assigned before CommandEnded fires. The receipt always names Table 1 and
        /// carries the whole Carts list.
        /// </summary>
        public void SendOrder()
        {
            _printer.PrintReceipt(new PrintingArgs() {Cart = Carts,TableName = "Table 1"});
            UserDetailsManager.UpdateStatuses(OrderStatus.Sent);
            LogManager.GetCurrentClassLogger().Info("Validating the order");
        }

        public void UpdateCart(Selrolio.Data.Order.Events.CartUpdatedEventArgs cartArgs, List<KeyValuePair<int, List<IOrderable>>> carts)
        {
            // Replaced for every action, including Add, before the delete check reads it.
            Carts = carts;
            switch (cartArgs.Action)
            {
                case Selrolio.Data.Order.Events.CartAction.Add:
                    break;
                case Selrolio.Data.Order.Events.CartAction.Delete:
                    if (CheckAllCartsAreEmpty())
                    {
                        CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandCanceled, null);
                    }
                    break;
                default:
                    break;
            }
        }

        private bool CheckAllCartsAreEmpty()
        {
            // A cart counts as empty when its item list is null or has no items, and an empty
            // Carts list also gives true.
            return Carts.All(cart => cart.Value == null || cart.Value.Count == 0);
        }
    }
}
