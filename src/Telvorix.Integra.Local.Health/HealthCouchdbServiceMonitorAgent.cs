/*
 * Periodically asks the CouchDB check service whether CouchDB is installed and picks the next wait
 * from the answer: five minutes when it is not installed, thirty seconds when it is. The
 * CouchdbServiceMonitorEnabled setting named in its attribute enables it.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Health
{
    [GuardianServiceMonitor(nameof(AppConfig.CouchdbServiceMonitorEnabled))]
    public class HealthCouchdbServiceMonitorAgent : IntegraServiceAgent, IGuardianAgent
    {
        private const int NotInstalledScheduleTick = 300000;
        private const int ScheduleTick = 30000;

        private readonly ICouchdbServiceCheckAppService _service;

        public HealthCouchdbServiceMonitorAgent(ICouchdbServiceCheckAppService service)
        {
            _service = service;
        }

        public string Name => nameof(HealthCouchdbServiceMonitorAgent);

        /// <summary>
        /// False here, whereas the purge agent keeps the base value.
        /// </summary>
        protected override bool WaitForCouchDBExecution { get; } = false;

        public void Execute(CancellationToken cancellationToken)
        {
            // Links the host's token into the agent's token and registers its wait handle with the
            // auto-reset event through SetSleepWaitHandlers before the base Execute() starts.
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);
            Execute();
        }

        protected override void ExecuteInternal()
        {
            try
            {
                // Blocks on the async check, since ExecuteInternal is synchronous.
                var checkResult = _service.Check().GetAwaiter().GetResult();
                if (!checkResult.Installed)
                {
                    NextSleepMillisecondsTimeout = NotInstalledScheduleTick;
                }
                else
                {
                    NextSleepMillisecondsTimeout = ScheduleTick;
                }
            }
            catch (Exception ex)
            {
                // Logs the error with the agent's type name and rethrows, leaving the next timeout
                // unchanged.
                IntegraLogger.Instance.Error(GetType().Name, ex);
                throw;
            }
        }
    }
}
