/*
 * Wraps an action so that disposing the object runs it; DomainEvent uses it to unregister a
 * callback, and each Dispose call runs the action again.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Infra
{
    public sealed class DomainEventRegistrationRemover : IDisposable
    {
        private readonly Action _callOnDispose;

        public DomainEventRegistrationRemover(Action callOnDispose)
        {
            _callOnDispose = callOnDispose;
        }

        public void Dispose()
        {
            _callOnDispose.DynamicInvoke();
        }
    }
}
