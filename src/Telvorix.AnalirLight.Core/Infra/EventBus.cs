/*
 * Keeps every subscription in one locked list and, on publish, turns each live subscription for
 * the message's type back into a delegate. Subscribe returns the subscription, and disposing it
 * unsubscribes. Dead entries are pruned whenever the list is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telvorix.AnalirLight.Contracts;

namespace Telvorix.AnalirLight.Core.Infra
{
    /// <summary>
    /// Publish/subscribe by message type. A subscription holds its target weakly, so a subscriber
    /// that is gone is dropped; messages are handed on the publisher's thread.
    /// </summary>
    public class EventBus : IEventBus
    {
        private readonly List<object> _subscriptions = new List<object>();

        public void Publish<T>(T message) where T : class, IEventMessage
        {
            // Subscriptions<T> returns a copy, so handlers run after the lock is released; a
            // target collected between that copy and CreateAction yields null and is skipped.
            foreach (var action in Subscriptions<T>().Select(s => s.CreateAction()).Where(a => a != null))
                action(message);
        }

        public IEventSubscription<T> Subscribe<T>(Action<T> action) where T : class, IEventMessage
        {
            var subscription = new EventSubscription<T>(this, action);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription;
        }

        public void UnSubscribe<T>(IEventSubscription<T> subscription) where T : class, IEventMessage
        {
            lock (_subscriptions)
                _subscriptions.Remove(subscription);
        }

        public bool HasSubscribed<T>(Action<T> action) where T : class, IEventMessage
        {
            // Matching is by method and current target, and a fresh lambda with the same body
            // compiles to a distinct method, so it is not found. For a static handler both targets
            // are null and compare equal.
            return Subscriptions<T>().Any(s => s.Method == action.Method && s.Target.Target == action.Target);
        }

        private List<EventSubscription<T>> Subscriptions<T>() where T : class, IEventMessage
        {
            lock (_subscriptions)
            {
                // This pruning covers subscriptions of every message type and runs on each publish
                // and HasSubscribed call, so collected subscribers disappear without an explicit
                // unsubscribe.
                _subscriptions.RemoveAll(s => !((IWeakSubscription)s).IsAlive);
                return _subscriptions.OfType<EventSubscription<T>>().ToList();
            }
        }

        private interface IWeakSubscription
        {
            bool IsAlive { get; }
        }

        private class EventSubscription<T> : IEventSubscription<T>, IWeakSubscription where T : class, IEventMessage
        {
            private readonly EventBus _bus;
            private readonly bool _isStatic;

            public EventSubscription(EventBus bus, Action<T> action)
            {
                _bus = bus;
                // A static method has no target, so it stays alive for good. Otherwise only a weak
                // reference is kept, and a capturing lambda's closure object, which nothing else
                // holds, can be collected along with its subscription.
                _isStatic = action.Target == null;
                Method = action.Method;
                Target = new WeakReference(action.Target);
            }

            public MethodInfo Method { get; }

            public WeakReference Target { get; }

            public bool IsAlive => _isStatic || Target.IsAlive;

            public Action<T> CreateAction()
            {
                if (_isStatic)
                    return (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), Method);
                var target = Target.Target;
                return target == null ? null : (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), target, Method);
            }

            public void Dispose()
            {
                _bus.UnSubscribe(this);
            }
        }
    }
}
