/*
 * Prism pub/sub event for ads, carrying a screen position and an Action callback for subscribers
 * to run.
 */
using Selrolio.Data.Navigation.Contracts;
using System;
using Selrolio.Data.Navigation.Models;
using Prism.Events;

namespace Selrolio.Data.Navigation.Events
{
    public class AdsEventArgs : IPositioned
    {
        public int Position { get; set; }
        public Action Action { get; set; }
    }

    public class AdsEvent : PubSubEvent<AdsEventArgs> { }
}
