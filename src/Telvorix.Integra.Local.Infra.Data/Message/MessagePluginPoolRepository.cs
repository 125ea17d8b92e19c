using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Integra.Local.Infra.Pool;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Receiver.Plugin;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    /// <summary>
    /// Keeps one ObjectPool of plugin instances per key Plugin + "_" + Agrupador. All pool access
    /// goes through _poolLock. The thread limit has its own lock, so SetThreadMax never waits
    /// behind a cleanup pass.
    /// </summary>
    public class MessagePluginPoolRepository : IMessagePluginPoolRepository, IDisposable
    {
        private const string MonitoringSessionKey = "PluginPool";
        private readonly Dictionary<string, ObjectPool<MessageRunningPluginInstance>> _pools = new Dictionary<string, ObjectPool<MessageRunningPluginInstance>>();
        private readonly object _poolLock = new object();
        private readonly object _threadsMaxLock = new object();
        private readonly IIntegraLogger _logger;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IResourceMonitoringRepository _resourceMonitoringRepository;
        private readonly PluginPoolConfig _pluginPoolConfig;
        /// <summary>
        /// GetInstancesLimit uses this value until SetThreadMax is called.
        /// </summary>
        private int _threadsMax = 3; // colocando o valor padrão
        private bool _cleaningIdle = false;
        private bool _cleaningAppDomainPluginPools = false;
        private bool _cleaningIfExceededObjectCountLimit = false;
        private DateTime _lastCleanIdle;
        private DateTime _lastCleanObjectCountLimit;
        private bool _disposedValue;

        public MessagePluginPoolRepository(IIntegraLogger logger, IDateTimeRepository dateTimeRepository, IResourceMonitoringRepository resourceMonitoringRepository, PluginPoolConfig pluginPoolConfig)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _resourceMonitoringRepository = resourceMonitoringRepository ?? throw new ArgumentNullException(nameof(resourceMonitoringRepository));
            _pluginPoolConfig = pluginPoolConfig ?? throw new ArgumentNullException(nameof(pluginPoolConfig));

            _lastCleanIdle = dateTimeRepository.GetUtcNow();
            _lastCleanObjectCountLimit = dateTimeRepository.GetUtcNow();
            _resourceMonitoringRepository.SetValues(MonitoringSessionKey,
                new KeyValuePair<string, object>("Config_PluginPoolInstancesMax", pluginPoolConfig.PluginPoolInstancesMax),
                new KeyValuePair<string, object>("Config_PluginPoolInstancesMin", pluginPoolConfig.PluginPoolInstancesMin)
            );
        }

        public void SetThreadMax(int threadsMax)
        {
            lock (_threadsMaxLock)
            {
                _threadsMax = threadsMax;
            }
        }

        /// <summary>
        /// Obtém o pool do tipo <see cref="ObjectPool{T}"/> específico para o plugin de <paramref name="domainFriendlyName"/> e <paramref name="metadata"/>
        /// </summary>
        /// <param name="domainFriendlyName">O identificador único/nome do plugin.</param>
        /// <param name="metadata">O metadado do plugin.</param>
        /// <param name="objectCreator">O método para instanciar um <see cref="MessageRunningPluginInstance"/> caso necessário.</param>
        public ObjectPool<MessageRunningPluginInstance> GetPool(string domainFriendlyName, ReceiverActionPluginPayloadMetadata metadata, Func<MessageRunningPluginInstance> objectCreator)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            lock (_poolLock)
            {
                var key = GetKey(metadata);
                if (!_pools.TryGetValue(key, out var pool))
                {
                    // objectCreator is handed to the new pool and not invoked here. An existing
                    // pool keeps the creator it was built with, so a later caller's objectCreator
                    // is ignored.
                    _pools[key] = new ObjectPool<MessageRunningPluginInstance>(objectCreator);
                    pool = _pools[key];
                }

                return pool;
            }
        }

        public IEnumerable<KeyValuePair<string, int>> GetPoolsCount()
        {
            var totalPools = new List<KeyValuePair<string, int>>();
            // Returns a list filled under the lock, so callers can enumerate it while the pools
            // keep changing.
            lock (_poolLock)
            {
                foreach (var key in _pools.Keys.ToArray())
                {
                    if (_pools.TryGetValue(key, out var pool))
                    {
                        totalPools.Add(new KeyValuePair<string, int>(key, pool.Count));
                    }
                }
            }

            return totalPools;
        }

        /// <summary>
        /// Limpa os pools, descartando instâncias ociosas há mais de 5 minutos e removendo os pools vazios que não estão em uso.
        /// </summary>
        public void CleanIdle()
        {
            // Apenas limpa a cada 1 minuto
            if (_dateTimeRepository.GetUtcNow().Subtract(_lastCleanIdle).TotalMinutes < 1)
            {
                return;
            }

            // _lastCleanIdle is set in the finally block, so a pass that throws still waits a full
            // minute before the next one.
            _cleaningIdle = true;
            lock (_poolLock)
            {
                if (_cleaningIdle)
                {
                    try
                    {
                        CleanIdleNoLock();
                    }
                    finally
                    {
                        _cleaningIdle = false;
                        _lastCleanIdle = _dateTimeRepository.GetUtcNow();
                    }
                }
            }
        }

        /// <summary>
        /// Verifica se o total de instâncias ociosas ultrapassa o limite configurado em <see cref="PluginPoolConfig.PluginPoolInstancesMax"/>,
        /// ou ThreadsMax * 2, se o valor for maior que o primeiro exemplo, a fim de minimizar o consumo de RAM.
        /// </summary>
        public void CleanIfExceededObjectCountLimit()
        {
            // Apenas limpa a cada 3 segundos
            if (_dateTimeRepository.GetUtcNow().Subtract(_lastCleanObjectCountLimit).TotalSeconds < 3)
            {
                return;
            }

            // Runs at most every 3 seconds. The timer is reset in the finally block even when the
            // pass throws.
            _cleaningIfExceededObjectCountLimit = true;
            lock (_poolLock)
            {
                if (_cleaningIfExceededObjectCountLimit)
                {
                    try
                    {
                        CleanIfExceededObjectCountLimitNoLock();
                    }
                    finally
                    {
                        _cleaningIfExceededObjectCountLimit = false;
                        _lastCleanObjectCountLimit = _dateTimeRepository.GetUtcNow();
                    }
                }
            }
        }

        /// <summary>
        /// Limpa todos os pools associados ao plugin especificado.
        /// </summary>
        /// <remarks>
        /// Esta função é executada automaticamente
        /// quando a app domain do <c>plugin</c> é descarregado, devido à ociosidade (<seealso cref="IMessagePluginAppDomainRepository.CleanIdle"/>)
        /// </remarks>
        /// <param name="plugin">O identificador único do plugin a ser removido pelo processo de
        /// limpeza e descarte em ociosidade.</param>
        public void CleanAllPluginPools(string plugin)
        {
            // Este código já está dentro de um lock.
            _cleaningAppDomainPluginPools = true;
            // The caller's lock is a different object, so _poolLock must still be taken here to
            // serialize with the other cleanups.
            lock (_poolLock)
            {
                if (_cleaningAppDomainPluginPools)
                {
                    try
                    {
                        CleanAllPluginPoolsNoLock(plugin);
                    }
                    finally
                    {
                        _cleaningAppDomainPluginPools = false;
                    }
                }
            }
        }

        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza em 'Dispose(bool disposing)' abaixo.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Pools are disposed but left in _pools.
                    foreach (var pool in _pools.Values)
                    {
                        pool.Dispose();
                    }
                }

                _disposedValue = true;
            }
        }

        #region Métodos privados

        /// <summary>
        /// Obtém a quantidade máxima de threads.
        /// </summary>
        /// <returns>O total máximo de threads.</returns>
        private int GetThreadsMax()
        {
            lock (_threadsMaxLock)
            {
                return _threadsMax;
            }
        }

        /// <summary>
        /// Executa a limpa do pool sem realizar o gerenciamento do thread (lock).
        /// </summary>
        private void CleanIdleNoLock()
        {
            _logger.Debug(GetType().Name, "Limpando pool de Plugins...");
            
            var poolsToRemove = new List<string>();
            // Pools to drop are collected and removed after the loop, so _pools is not modified
            // while its Keys are enumerated.
            foreach (var poolKey in _pools.Keys)
            {
                var pool = _pools[poolKey];

                // Mata os plugins que estiverem superior a 5 minutos de inatividade
                pool.Clean(runningPlugin =>
                {
                    // The threshold here is strictly more than 5 minutes, unlike the inclusive
                    // 5-minute threshold for AppDomains.
                    var discard = runningPlugin.IdleMinutes > 5;
                    if (discard)
                    {
                        _logger.Debug(GetType().Name, $"Descartando uma instância de plugin do pool de plugins '{poolKey}' devido tempo de ociosidade.");
                    }
                    return discard;
                });

                // Não tem plugins no pool e o pool não é utilizado mais
                if (pool.IsEmpty && !pool.IsInUse)
                {
                    poolsToRemove.Add(poolKey);
                }
            }

            foreach (var key in poolsToRemove)
            {
                _logger.Debug(GetType().Name, $"Descartando pool de plugins '{key}' devido tempo de ociosidade.");
                _pools.Remove(key);
            }

            // Forces a collection right after instances are discarded, so their memory is
            // reclaimed now rather than at the next natural GC.
            GC.Collect();
        }

        /// <summary>
        /// Trims instances over the limit across all pools together. Only idle instances are
        /// candidates, and those with the oldest LastIdleDateTime go first. Example: 9 instances
        /// with a limit of 6 allows up to 3 removals. If only 2 are idle, only those 2 go and the
        /// total stays above the limit.
        /// </summary>
        private void CleanIfExceededObjectCountLimitNoLock()
        {
            var instancesCount = 0;
            var pluginAvailables = new List<KeyValuePair<string, MessageRunningPluginInstance>>();
            foreach (var key in _pools.Keys)
            {
                if (_pools.TryGetValue(key, out var pool))
                {
                    pluginAvailables.AddRange(pool.ToArray().Select(runningPlugin => new KeyValuePair<string, MessageRunningPluginInstance>(key, runningPlugin)));
                    instancesCount += pool.Count;
                }
            }

            // GetInstancesLimit also publishes the count and the limits to resource monitoring on
            // every check, not only when trimming.
            var instancesLimit = GetInstancesLimit(instancesCount);

            if (instancesCount <= instancesLimit)
            {
                return;
            }

            // Remove em ordem de LastIdleDateTime
            var orderedByIdle = pluginAvailables.Where(p => p.Value.IsIdle).OrderBy(p => p.Value.LastIdleDateTime);
            // Grouping by key means each pool is cleaned once. Each pool drops the instances that
            // appear in its group.
            foreach (var poolInstances in orderedByIdle.Take(instancesCount - instancesLimit).GroupBy(p => p.Key, p => p.Value))
            {
                _pools[poolInstances.Key].Clean(instance =>
                {
                    var contains = poolInstances.Contains(instance);
                    if (contains)
                    {
                        _logger.Debug(GetType().Name, $"Descartando uma instância de plugin do pool de plugins '{poolInstances.Key}'.");
                    }
                    return contains;
                });
            }
        }

        /// <summary>
        /// Limit = max(PluginPoolInstancesMax, PluginPoolInstancesMin, threadsMax * 2). Example:
        /// with 3 threads, Min 2 and Max 4, the limit is 6. With Max 10, the limit is 10.
        /// </summary>
        private int GetInstancesLimit(int instancesCount)
        {
            var limitCountMin = Math.Max(_pluginPoolConfig.PluginPoolInstancesMin, (int)Math.Ceiling(GetThreadsMax() * 2.0));
            var limitCountMax = Math.Max(limitCountMin, _pluginPoolConfig.PluginPoolInstancesMax);
            _resourceMonitoringRepository.SetValues(MonitoringSessionKey,
                new KeyValuePair<string, object>("OnGetInstancesLimit_InstancesCount", instancesCount),
                new KeyValuePair<string, object>("OnGetInstancesLimit_LimitCountMin", limitCountMin),
                new KeyValuePair<string, object>("OnGetInstancesLimit_LimitCountMax", limitCountMax)
                );
            return limitCountMax;
        }

        /// <summary>
        /// Executa a limpa do pool principal de plugins sem realizar o gerenciamento do thread (lock).
        /// </summary>
        private void CleanAllPluginPoolsNoLock(string plugin)
        {
            foreach (var pluginKey in _pools.Keys)
            {
                // The trailing "_" in the prefix selects every Agrupador of this plugin. Pools are
                // emptied but not removed, and CleanIdle drops them once they are empty and not in
                // use.
                if (pluginKey.StartsWith(plugin + "_", StringComparison.InvariantCulture))
                {
                    _pools[pluginKey].Clean(runningPlugin => true);
                }
            }
        }

        /// <summary>
        /// Obtém a chave composta da instância do plugin.
        /// </summary>
        /// <param name="metadata">O metadado do plugin.</param>
        /// <returns>A chave concatenada.</returns>
        private string GetKey(ReceiverActionPluginPayloadMetadata metadata)
        {
            // CleanAllPluginPoolsNoLock relies on this format: the text before the "_" is the
            // plugin name passed there.
            return metadata.Plugin + "_" + metadata.Agrupador;
        }

        #endregion
    }
}
