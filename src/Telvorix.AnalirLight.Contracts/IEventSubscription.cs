/*
 * Disposable subscription handle exposing a weak target and an action factory.
 */
using System;

namespace Telvorix.AnalirLight.Contracts
{
    public interface IEventSubscription<T> : IDisposable where T : class, IEventMessage
    {
        WeakReference Target { get; }
        Action<T> CreateAction();
    }
}
