/*
 * Round robin over active queues. Each queue comes with a token, and deactivation takes effect
 * only with the current token.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Infra.Interfaces
{
    public interface IIntegraQueueLoadBalance
    {
        void ActivateQueues(IEnumerable<string> queues);

        KeyValuePair<string, Guid>? NextQueue();

        void DeactivateQueue(string queue, Guid token);
    }
}
