using System;
using System.Collections.Generic;
using Telvorix.Integra.Local.Infra.Interfaces;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Revezamento (round robin) entre as filas de plugin ativas. Cada ativação gera um token novo, de modo que
    /// a desativação feita com um token antigo não derruba uma fila que recebeu itens depois.
    /// </summary>
    public class IntegraQueueLoadBalance : IIntegraQueueLoadBalance
    {
        private readonly object _lock = new object();
        private readonly List<string> _queues = new List<string>();
        private readonly Dictionary<string, Guid> _tokens = new Dictionary<string, Guid>();
        private int _next;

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
                if (_queues.Count == 0)
                    return null;

                if (_next >= _queues.Count)
                    _next = 0;

                var queue = _queues[_next++];
                return new KeyValuePair<string, Guid>(queue, _tokens[queue]);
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
