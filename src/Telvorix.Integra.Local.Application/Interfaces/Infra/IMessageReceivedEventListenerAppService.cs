/*
 * Base listener contract that also exposes the MessageToPluginReceived event for subscribers.
 */
using System;

namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IMessageReceivedEventListenerAppService
        : IEventListenerAppService
    {
        event EventHandler MessageToPluginReceived;
    }
}
