// Stand-in for Prism 6 (Prism.Events): the event aggregator and its pub/sub events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        internal SynchronizationContext Context { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private class Subscription
        {
            public SubscriptionToken Token;
            public Action<TPayload> Action;
            public ThreadOption Option;
            public Predicate<TPayload> Filter;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false, null);

        /// <summary>
        /// keepSubscriberReferenceAlive is ignored and every subscriber is held strongly; Prism
        /// holds subscribers weakly unless it is true.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            var subscription = new Subscription { Token = new SubscriptionToken(), Action = action, Option = threadOption, Filter = filter };
            lock (_subscriptions) _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            List<Subscription> targets;
            lock (_subscriptions) targets = _subscriptions.ToList();
            foreach (var s in targets)
            {
                if (s.Filter != null && !s.Filter(payload)) continue;
                // A UIThread subscriber is called synchronously through Send, or directly when
                // already on the UI thread; Prism posts it asynchronously to the UI context.
                if (s.Option == ThreadOption.UIThread && Context != null && Context != SynchronizationContext.Current)
                    Context.Send(_ => s.Action(payload), null);
                else
                    s.Action(payload);
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Action == subscriber);
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token == token);
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { Context = _context };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
