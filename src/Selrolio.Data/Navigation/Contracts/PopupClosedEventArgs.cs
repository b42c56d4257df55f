/*
 * Event arguments for a closed popup: how it closed and its screen position, with a generic
 * variant that carries a typed result.
 */
using System;

namespace Selrolio.Data.Navigation.Contracts
{
    public class PopupClosedEventArgs : EventArgs, IPositioned
    {
        public PopupClosedType Type { get; set; }
        public int Position { get; set; }
    }

    public class PopupClosedEventArgs<T> : PopupClosedEventArgs
    {
        public T Result { get; set; }
    }
}
