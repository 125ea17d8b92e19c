/*
 * Keeps an in-process publish/subscribe list per payload type E: Register adds a callback and
 * returns a disposable that removes it, and Raise calls the registered callbacks synchronously in
 * registration order.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Infra
{
    public class DomainEvent<E>
    {
        /// <summary>
        /// Static, so every DomainEvent&lt;E&gt; with the same E shares this one list.
        /// </summary>
        private static List<Action<E>> _actions;

        protected static ICollection<Action<E>> Actions
        {
            get
            {
                if (_actions == null)
                {
                    _actions = new List<Action<E>>();
                }

                return _actions;
            }
        }

        public IDisposable Register(Action<E> callback)
        {
            Actions.Add(callback);
            return new DomainEventRegistrationRemover(() => Actions.Remove(callback));
        }

        public void Raise(E args)
        {
            foreach (var callback in Actions)
            {
                callback(args);
            }
        }
    }
}
