/*
 * Base listener contract that also exposes the MessageToSendReceived event for subscribers.
 */
using System;

namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IMessageSendEventListenerAppService
        : IEventListenerAppService
    {
        event EventHandler MessageToSendReceived;
    }
}
