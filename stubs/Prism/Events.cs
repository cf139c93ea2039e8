// Stand-in for Prism 4's Microsoft.Practices.Prism.Events: the event aggregator and its events.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public abstract class EventBase
    {
        /// <summary>Context of the thread the aggregator was created on (the UI thread).</summary>
        internal SynchronizationContext UIContext { get; set; }
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _Events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _UIContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_Events)
            {
                EventBase existing;
                if (!_Events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = _UIContext };
                    _Events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<Action<TPayload>, ThreadOption>> _Subscriptions = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();

        public void Subscribe(Action<TPayload> action)
        {
            Subscribe(action, ThreadOption.PublisherThread);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            lock (_Subscriptions)
            {
                // The stub keeps a strong reference to each action, so a subscriber stays alive
                // and keeps receiving events; Prism's plain Subscribe holds only a weak reference
                // and returns a SubscriptionToken for unsubscribing.
                _Subscriptions.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(action, threadOption));
            }
        }

        public void Publish(TPayload payload)
        {
            List<KeyValuePair<Action<TPayload>, ThreadOption>> subscriptions;
            lock (_Subscriptions)
            {
                subscriptions = new List<KeyValuePair<Action<TPayload>, ThreadOption>>(_Subscriptions);
            }

            foreach (var subscription in subscriptions)
            {
                Action<TPayload> action = subscription.Key;
                if (subscription.Value == ThreadOption.BackgroundThread)
                {
                    ThreadPool.QueueUserWorkItem(state => action(payload));
                }
                else if (subscription.Value == ThreadOption.UIThread && UIContext != null && UIContext != SynchronizationContext.Current)
                {
                    UIContext.Post(state => action(payload), null);
                }
                else
                {
                    action(payload);
                }
            }
        }
    }
}
