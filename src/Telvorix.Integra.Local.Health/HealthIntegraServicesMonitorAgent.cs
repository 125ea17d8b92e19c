/*
 * Checks the API, receiver and sender services every thirty seconds, using the matching monitor
 * flags to tell the check service which of the three to look at. The first call only schedules the
 * thirty-second wait, so the first check runs one tick after start. Its attribute lists all three
 * flags joined by "|".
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
    [GuardianServiceMonitor(nameof(AppConfig.ApiServiceMonitorEnabled) + "|" + nameof(AppConfig.ReceiverServiceMonitorEnabled) + "|" + nameof(AppConfig.SenderServiceMonitorEnabled))]
    public class HealthIntegraServicesMonitorAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly IIntegraServicesCheckAppService _service;
        /// <summary>
        /// Thirty seconds is 30000 ms, the value used for every pass, including the first.
        /// </summary>
        private readonly int _scheduleTick = Convert.ToInt32(TimeSpan.FromSeconds(30).TotalMilliseconds);
        private bool _isFirstPass = true;

        public HealthIntegraServicesMonitorAgent(IIntegraServicesCheckAppService service)
        {
            _service = service;
        }

        public string Name => nameof(HealthIntegraServicesMonitorAgent);

        /// <summary>
        /// Overridden to false, like the CouchDB monitor; the purge agent keeps the base value.
        /// </summary>
        protected override bool WaitForCouchDBExecution { get; } = false;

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
                NextSleepMillisecondsTimeout = _scheduleTick;
                _isFirstPass = false;
                return;
            }

            try
            {
                // The flags are read from AppConfig on each pass, so a flag changed through its
                // setter applies from the next check.
                var checkVM = new IntegraServicesCheckVM
                {
                    CheckApi = AppConfig.Instance.ApiServiceMonitorEnabled,
                    CheckReceiver = AppConfig.Instance.ReceiverServiceMonitorEnabled,
                    CheckSender = AppConfig.Instance.SenderServiceMonitorEnabled
                };

                // Blocks on the async check; a failure reaches the catch, and the next timeout is
                // not set.
                _service.Check(checkVM).GetAwaiter().GetResult();
                NextSleepMillisecondsTimeout = _scheduleTick;
            }
            catch (Exception ex)
            {
                IntegraLogger.Instance.Error(GetType().Name, ex);
                throw;
            }
        }
    }
}
