/*
 * Publish/subscribe contract keyed by message type; Subscribe returns a handle, which is later
 * passed to UnSubscribe to stop delivery.
 */
using System;

namespace Telvorix.AnalirLight.Contracts
{
    public interface IEventBus
    {
        void Publish<T>(T message) where T : class, IEventMessage;
        IEventSubscription<T> Subscribe<T>(Action<T> action) where T : class, IEventMessage;
        void UnSubscribe<T>(IEventSubscription<T> subscription) where T : class, IEventMessage;
        bool HasSubscribed<T> (Action<T> action) where T : class, IEventMessage;
    }
}
