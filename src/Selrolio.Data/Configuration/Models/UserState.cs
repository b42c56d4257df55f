/*
 * Tracks per-position user state: a cart, item count, zone state and order status.
 * UserDetailsManager hands out one lazily created UserDetails per position from a static
 * dictionary, and can check or set the status of all of them together; each ZoneState change is
 * also announced through StateChanged with old and new values.
 */
using Selrolio.Data.Configuration.Contracts;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Configuration.Models
{
    public class StateChangedEventArgs : EventArgs
    {
        public UserZoneState OldState { get; set; }
        public UserZoneState NewState { get; set; }
    }

    public class UserDetails : BindableBase
    {
        private List<KeyValuePair<int, List<IOrderable>>> _cart = new List<KeyValuePair<int, List<IOrderable>>>();
        private int? _itemsInCart;
        private UserZoneState _zoneState;
        private OrderStatus _status;

        /// <summary>
        /// Internal constructor, so code outside the assembly gets instances only from GetInstance.
        /// </summary>
        internal UserDetails() { }

        public List<KeyValuePair<int, List<IOrderable>>> Cart { get{ return _cart;} set { SetProperty(ref _cart, value);} }
        public int? ItemsInCart { get{ return _itemsInCart;} set { SetProperty(ref _itemsInCart, value);} }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public UserZoneState ZoneState
        {
            get { return _zoneState; }
            set
            {
                var oldState = _zoneState;
                SetProperty(ref _zoneState, value);

                // StateChanged fires on every assignment, even when the value is unchanged and
                // SetProperty raised nothing.
                StateChanged?.Invoke(this, new StateChangedEventArgs { OldState = oldState, NewState = _zoneState });
            }
        }
        public OrderStatus Status { get{ return _status;} set { SetProperty(ref _status, value);} }
    }

    public class UserDetailsManager
    {
        private static readonly Dictionary<int, UserDetails> Users = new Dictionary<int, UserDetails>();

        public static UserDetails GetInstance(int position)
        {
            if(!Users.ContainsKey(position))
            {
                Users.Add(position, new UserDetails());
            }

            return Users[position];
        }

        public static bool HasEveryoneValidated()
        {
            // Positions whose zone is Closed are skipped; with no users, or all closed, the result
            // is true because All on an empty sequence is true.
            return Users.Where(u => u.Value.ZoneState != UserZoneState.Closed).All(u => u.Value.Status == OrderStatus.Validated);
        }

        public static void UpdateStatuses(OrderStatus newStatus)
        {
            foreach (var u in Users)
            {
                u.Value.Status = newStatus;
            }
        }
    }
}
