/*
 * Payload for DomainEvents.MessageToPluginReceived listing queue names; the constructor throws
 * ArgumentNullException on null, while an empty list is accepted.
 */
using System;

using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.Infra
{
    public sealed class MessageToPluginReceivedEventModel
    {
        public MessageToPluginReceivedEventModel(IEnumerable<string> queues)
        {
            Queues = queues ?? throw new ArgumentNullException(nameof(queues));
        }

        public IEnumerable<string> Queues { get; }
    }
}
