using System;
using System.Collections.Generic;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Infra.Interfaces;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Revezamento (round robin) entre as filas de plugin ativas. Cada ativação gera um token novo, de modo que
    /// a desativação feita com um token antigo não derruba uma fila que recebeu itens depois. Uma fila que o ADM manda
    /// não processar (QueueQueryModel) fica ativa, esperando a sua vez, até que o ADM a libere.
    /// </summary>
    public class IntegraQueueLoadBalance : IIntegraQueueLoadBalance
    {
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly object _lock = new object();
        private readonly List<string> _queues = new List<string>();
        private readonly Dictionary<string, Guid> _tokens = new Dictionary<string, Guid>();
        private int _next;

        public IntegraQueueLoadBalance(IBusQueryHandler busQueryHandler)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
        }

        public void ActivateQueues(IEnumerable<string> queues)
        {
            lock (_lock)
            {
                foreach (var queue in queues)
                {
                    if (!_tokens.ContainsKey(queue))
                        _queues.Add(queue);

                    _tokens[queue] = Guid.NewGuid();
                }
            }
        }

        public KeyValuePair<string, Guid>? NextQueue()
        {
            lock (_lock)
            {
                for (var tried = 0; tried < _queues.Count; tried++)
                {
                    if (_next >= _queues.Count)
                        _next = 0;

                    var queue = _queues[_next++];
                    if (_busQueryHandler.SendQuery<QueueQueryModel, bool>(new QueueQueryModel { QueueName = queue }))
                        return new KeyValuePair<string, Guid>(queue, _tokens[queue]);
                }

                return null;
            }
        }

        public void DeactivateQueue(string queue, Guid token)
        {
            lock (_lock)
            {
                if (!_tokens.TryGetValue(queue, out var current) || current != token)
                    return;

                _tokens.Remove(queue);
                var index = _queues.IndexOf(queue);
                _queues.RemoveAt(index);

                if (index < _next)
                    _next--;
            }
        }
    }
}
