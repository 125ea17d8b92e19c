/*
 * Runs the database purge on a fixed interval taken from PurgePassMinutesInterval, passing the
 * current keep-count and minimal queue size settings in a PurgeVM. The first pass only schedules
 * the wait, so the first purge happens one interval after start. Its attribute ties it to
 * CouchdbServiceMonitorEnabled, the same setting as the CouchDB monitor.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Health
{
    [GuardianServiceMonitor(nameof(AppConfig.CouchdbServiceMonitorEnabled))]
    public class HealthDatabasesPurgeAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly IDatabasesPurgeAppService _service;
        /// <summary>
        /// Computed once, at construction. The default of 10 minutes gives 600000 ms, and
        /// Convert.ToInt32 throws OverflowException above about 35791 minutes.
        /// </summary>
        private readonly int _intervalMilliseconds = Convert.ToInt32(TimeSpan.FromMinutes(AppConfig.Instance.PurgePassMinutesInterval).TotalMilliseconds);

        private bool _isFirstPass = true;
        
        public HealthDatabasesPurgeAgent(IDatabasesPurgeAppService service)
        {
            _service = service;
        }

        public string Name => nameof(HealthDatabasesPurgeAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);
            Execute();
        }

        protected override void ExecuteInternal()
        {
            if (_isFirstPass)
            {
                NextSleepMillisecondsTimeout = _intervalMilliseconds;
                _isFirstPass = false;
                return;
            }

            try
            {
                // Both settings are read on each pass, so unless they are changed the defaults
                // give a keep-count of 3 and a minimal size of 100 MB.
                var vm = new PurgeVM
                {
                    PurgeMessageDataBasesToKeepCount = AppConfig.Instance.PurgeMessageDataBasesToKeepCount,
                    PurgeQueuesMinimalMBSize = AppConfig.Instance.PurgeQueuesMinimalMBSize
                };

                _service.Purge(vm);
                NextSleepMillisecondsTimeout = _intervalMilliseconds;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and rethrown, and the next timeout is not set.
                IntegraLogger.Instance.Error(GetType().Name, "Erro ao executar expurgo.", ex);
                throw;
            }
        }
    }
}
