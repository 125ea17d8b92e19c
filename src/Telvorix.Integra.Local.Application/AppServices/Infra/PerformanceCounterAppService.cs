/*
 * Samples total processor time once per second on a timer and caches it. Available memory is read
 * from its counter at each call. StartMonitoringProcessor must run before GetProcessorTime returns
 * anything but 0.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Timers;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class PerformanceCounterAppService : IPerformanceCounterAppService
    {
        /// <summary>
        /// Timer period in milliseconds, which is one sample per second.
        /// </summary>
        private const int Interval = 1000;
        private readonly PerformanceCounter _processorTimeCounter;
        private readonly PerformanceCounter _availableRamCounter;
        private readonly Timer _processorTimeTimer;

        private float _processorTime;
        private bool _disposedValue;

        public PerformanceCounterAppService()
        {
            _processorTimeCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            _availableRamCounter = new PerformanceCounter("Memory", "Available MBytes");
            _processorTimeTimer = new Timer(Interval);
            _processorTimeTimer.Elapsed += OnIntervalElapsed;
        }

        public void StartMonitoringProcessor()
        {
            // The Enabled check makes repeated start calls harmless.
            if (!_processorTimeTimer.Enabled)
            {
                _processorTimeTimer.Start();
            }
        }

        public void StopMonitoringProcessor()
        {
            _processorTimeTimer.Stop();
        }
        public int GetProcessorTime()
        {
            // Returns the cached sample with its fraction cut off. It is 0 before the first tick,
            // and the first NextValue of a rate counter also yields 0.
            return (int)_processorTime;
        }

        public int GetAvailableMemory()
        {
            return (int)_availableRamCounter.NextValue();
        }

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
                    _processorTimeTimer?.Dispose();
                    _processorTimeCounter?.Dispose();
                    _availableRamCounter?.Dispose();
                }
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread at each tick. Callers only read the field it overwrites.
        /// </summary>
        private void OnIntervalElapsed(object source, ElapsedEventArgs e)
        {
            _processorTime = _processorTimeCounter.NextValue();
        }
    }
}
