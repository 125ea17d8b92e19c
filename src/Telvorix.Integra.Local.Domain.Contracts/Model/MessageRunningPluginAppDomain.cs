/*
 * Tracks one plugin's AppDomain and whether it is in use. SetIdle(false) marks a use starting and
 * SetIdle(true) a use ending; when the in-use count returns to zero, IdleSince records the UTC
 * time, and Dispose unloads the AppDomain once.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageRunningPluginAppDomain : IDisposable
    {
        private readonly object _setIdleLock = new object();

        private bool _disposedValue;

        private int _currentInUseCount;

        public MessageRunningPluginAppDomain(string plugin, AppDomain instance)
        {
            Plugin = plugin;
            Instance = instance;
            // A new instance is not idle until its first use has started and ended.
            IdleSince = null;
        }

        public string Plugin { get; private set; }

        public bool IsIdle => IdleSince.HasValue;

        public DateTime LastIdleDateTime { get; private set; }

        public int AllUsageCount { get; private set; }

        public DateTime? IdleSince { get; private set; }

        public double IdleMinutes => IsIdle ? (DateTime.UtcNow.Subtract(IdleSince.Value)).TotalMinutes : 0;

        public AppDomain Instance { get; private set; }

        public void SetIdle(bool idle)
        {
            lock (this._setIdleLock)
            {
                if (idle == true)
                {
                    LastIdleDateTime = DateTime.Now;
                }
                else
                {
                    AllUsageCount++;
                }

                _currentInUseCount += idle == true ? -1 : 1;

                // Example: false, false, true leaves the count at 1 and IdleSince null; one more
                // true brings it to 0 and sets IdleSince. Calls must be paired.
                IdleSince = _currentInUseCount == 0 ? DateTime.UtcNow : (DateTime?)null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing == true)
                {
                    AppDomain.Unload(Instance);
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
