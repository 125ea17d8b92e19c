/*
 * Keeps one MessageRunningPluginAppDomain per plugin key, creates it on first request and later
 * unloads the ones that sit idle. GetObject, CleanIdle and GetResourceUsage all run under the same
 * lock. Cleanup throttles itself to one pass per minute. Each pass clears the plugin's instance
 * pools through the pool repository, then disposes the domain and drops it from the cache.
 * Resource usage lists the main application domain first, followed by each cached domain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    public class MessagePluginAppDomainRepository : IMessagePluginAppDomainRepository, IDisposable
    {
        /// <summary>
        /// Although this is a concurrent dictionary, every method except Dispose reads and writes
        /// it under _cacheLock, so the lookup-then-create in GetObject stays atomic.
        /// </summary>
        private readonly ConcurrentDictionary<string, MessageRunningPluginAppDomain> _cache = new ConcurrentDictionary<string, MessageRunningPluginAppDomain>();
        private readonly object _cacheLock = new object();
        private readonly IMessagePluginPoolRepository _messagePluginPoolRepository;
        private readonly IIntegraLogger _logger;
        private readonly IDateTimeRepository _dateTimeRepository;
        private bool _disposedValue = false;
        private bool _cleaningIdle = false;
        /// <summary>
        /// Starts at construction time, so the first idle cleanup can happen no sooner than one
        /// minute later. Only a completed cleaning pass updates it.
        /// </summary>
        private DateTime _lastClean;

        public MessagePluginAppDomainRepository(IMessagePluginPoolRepository messagePluginPoolRepository, IIntegraLogger logger, IDateTimeRepository dateTimeRepository)
        {
            _messagePluginPoolRepository = messagePluginPoolRepository ?? throw new ArgumentNullException(nameof(messagePluginPoolRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _lastClean = _dateTimeRepository.GetUtcNow();
        }

        /// <summary>
        /// objectCreator runs only when the plugin has no cached entry, and it runs inside the
        /// lock. Concurrent callers for the same plugin therefore share one instance, and the
        /// creator runs once per key until cleanup removes that key. If the creator throws, nothing
        /// is cached.
        /// </summary>
        public MessageRunningPluginAppDomain GetObject(string plugin, Func<MessageRunningPluginAppDomain> objectCreator)
        {
            lock (_cacheLock)
            {
                if (!_cache.TryGetValue(plugin, out var runningPluginAppDomain))
                {
                    runningPluginAppDomain = objectCreator();
                    _cache.TryAdd(plugin, runningPluginAppDomain);
                }

                return runningPluginAppDomain;
            }
        }

        /// <summary>
        /// The throttle check happens before taking the lock, so frequent callers return cheaply.
        /// For example, a last clean at 10:00:00 and a call at 10:00:45 give 0.75 minutes, and the
        /// method returns.
        /// </summary>
        public void CleanIdle()
        {
            // Apenas limpa a cada 1 minutos
            if (_dateTimeRepository.GetUtcNow().Subtract(_lastClean).TotalMinutes < 1)
            {
                return;
            }

            _cleaningIdle = true;
            lock (_cacheLock)
            {
                if (_cleaningIdle)
                {
                    try
                    {
                        CleanIdleLock();
                    }
                    finally
                    {
                        _cleaningIdle = false;
                    }
                }
            }
        }

        public IEnumerable<MessagePluginAppDomainResourceUsageModel> GetResourceUsage()
        {
            var usageList = new List<MessagePluginAppDomainResourceUsageModel>
            {
                // Coloca a stat do appdomain principal em primeiro
                new MessagePluginAppDomainResourceUsageModel
                {
                    // A null Plugin marks the main application domain entry. When monitoring is
                    // disabled, every figure here and for the plugins is zero.
                    Plugin = null,
                    TotalAllocatedMemorySize = AppDomain.MonitoringIsEnabled ? AppDomain.CurrentDomain.MonitoringTotalAllocatedMemorySize : 0,
                    SurvivedMemorySize = AppDomain.MonitoringIsEnabled ? AppDomain.CurrentDomain.MonitoringSurvivedMemorySize : 0,
                    TotalProcessorTime = AppDomain.MonitoringIsEnabled ? AppDomain.CurrentDomain.MonitoringTotalProcessorTime : TimeSpan.Zero,
                },
            };

            lock (_cacheLock)
            {
                // Holding the lock keeps CleanIdle from removing a key between enumerating the
                // keys and indexing into the cache.
                foreach (var pluginKey in _cache.Keys)
                {
                    var pluginInstance = _cache[pluginKey];

                    usageList.Add(new MessagePluginAppDomainResourceUsageModel
                    {
                        Plugin = pluginKey,
                        TotalAllocatedMemorySize = AppDomain.MonitoringIsEnabled ? pluginInstance.Instance.MonitoringTotalAllocatedMemorySize : 0,
                        SurvivedMemorySize = AppDomain.MonitoringIsEnabled ? pluginInstance.Instance.MonitoringSurvivedMemorySize : 0,
                        TotalProcessorTime = AppDomain.MonitoringIsEnabled ? pluginInstance.Instance.MonitoringTotalProcessorTime : TimeSpan.Zero,
                    });
                }
            }
            return usageList;
        }

        #region Standard.  This code added to correctly implement the disposable pattern.

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Only the cached domains are disposed; the cache itself is not cleared.
                    foreach (var plugin in _cache.Values)
                    {
                        plugin.Dispose();
                    }
                }

                _disposedValue = true;
            }
        }

        #endregion Standard.  This code added to correctly implement the disposable pattern.

        #region Private methods

        private void CleanIdleLock()
        {
            _logger.Debug(GetType().Name, "Limpando pool de AppDomain...");

            var pluginsToRemove = new List<string>();

            const double appDomainIdleToClean = 5;
            foreach (var pluginKey in _cache.Keys)
            {
                var pluginInstance = _cache[pluginKey];
                // Both conditions must hold: the domain is currently idle and has been idle at
                // least 5 minutes. With IdleMinutes 4.9 it stays; with 5.0 it is removed.
                if (pluginInstance.IsIdle && pluginInstance.IdleMinutes >= appDomainIdleToClean)
                {
                    pluginsToRemove.Add(pluginKey);
                    // The plugin's instance pools are cleared before its domain is disposed below.
                    _messagePluginPoolRepository.CleanAllPluginPools(pluginKey); // Limpando também o pool de PluginInstance
                    _logger.Debug(GetType().Name, $"Limpando pool de AppDomain... (plugin {pluginKey})");
                }
            }

            // Candidates are collected in the first loop and removed in this one. Each domain is
            // disposed before its key leaves the cache.
            foreach (var toRemove in pluginsToRemove)
            {
                _cache[toRemove]?.Dispose();
                _cache.TryRemove(toRemove, out _);
            }

            // Because this is set only at the end, a pass that throws leaves _lastClean unchanged,
            // so the next CleanIdle call tries again immediately.
            _lastClean = _dateTimeRepository.GetUtcNow();
        }

        #endregion Private methods
    }
}
