/*
 * Uploads log files to WebAdmEndpoint once a day when run as an agent, and also serves as
 * IHealthLogFileUpload so that Program can trigger a one-off upload. Each upload first checks that
 * WebAdmEndpoint is an absolute URI. It then passes the endpoint, BelvevikNumeroCol, the token
 * options, the agent's cancellation token and the date filter to the log file service. Unlike the
 * other agents, it carries no GuardianServiceMonitor attribute.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Contracts.Enum;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Health.Contracts;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Health
{
    public class HealthLogFileUploadAgent : IntegraServiceAgent, IGuardianAgent, IHealthLogFileUpload
    {
        private readonly IIntegraLogFileService _service;
        /// <summary>
        /// One day is 86400000 ms, which fits in an int.
        /// </summary>
        private readonly int _intervalMilliseconds = Convert.ToInt32(TimeSpan.FromDays(1).TotalMilliseconds);

        public HealthLogFileUploadAgent(IIntegraLogFileService service)
        {
            _service = service;
        }

        public string Name => nameof(HealthLogFileUploadAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);
            Execute();
        }

        public async Task UploadLogFiles(DateSelectionVM filtroUltimaAlteracao, int? diasPassados)
        {
            try
            {
                var error = false;
                // An empty or relative value fails here, and the error is logged. The method then
                // returns normally without uploading, so callers see no exception.
                if (!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out var webAdmUri))
                {
                    IntegraLogger.Instance.Error(GetType().Name, "WebAdmEndpoint não configurado.");
                    error = true;
                }

                if (!error)
                {
                    var vm = new IntegraLogFileUploadVM
                    {
                        CancellationToken = CancellationToken,
                        NumeroCol = AppConfig.Instance.BelvevikNumeroCol,
                        WebAdmEndpoint = webAdmUri,
                        JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                        FiltroUltimaAlteracao = filtroUltimaAlteracao,
                        DiasPassados = diasPassados
                    };

                    await _service.Upload(vm).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                IntegraLogger.Instance.Error(GetType().Name, ex);
                throw;
            }
        }

        protected override void ExecuteInternal()
        {
            // Uploads recent files with a one-day look-back and blocks until it finishes. A
            // failure surfaces from Wait as an AggregateException and skips the rescheduling
            // below.
            UploadLogFiles(DateSelectionVM.PassadoRecente, 1).Wait();
            NextSleepMillisecondsTimeout = _intervalMilliseconds;
        }
    }
}
