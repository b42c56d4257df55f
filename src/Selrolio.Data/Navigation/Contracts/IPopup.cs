/*
 * Three layered popup contracts: the base one opens, closes, tells whether it can be canceled and
 * raises PopupClosed. The generic one adds a settable payload, and the two-parameter one adds a
 * closed event carrying a typed result.
 */
using System;

namespace Selrolio.Data.Navigation.Contracts
{
    public interface IPopup : IPositioned
    {

        bool IsCancelable { get; }
        event System.EventHandler<PopupClosedEventArgs> PopupClosed;
        void Open();
        void Close();
        void Whizz();
    }

    public interface IPopup<T> : IPopup, IPositioned
    {
        T Payload { get; set; }
    }

    public interface IPopup<T, TResult> : IPopup<T>, IPopup, IPositioned
    {
        event System.EventHandler<PopupClosedEventArgs<TResult>> PopupClosedWithResult;
    }
}
