/*
 * Downloads notificação de rescisão records from the API repository for one client configuration
 * and saves each through the integration repository inside a single unit-of-work transaction.
 * Handle reads the client configurations first and does nothing when there are none; otherwise it
 * uses only the first configuration. Handle does not throw: it returns a completed Task with false
 * when an exception reaches its own catch, and true otherwise. A failure while downloading or
 * saving is rolled back and logged inside SalvarNotificacaoDeRescisaoNoBanco and is not rethrown,
 * so Handle still returns true in that case.
 */
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Domain.IntegracaoNotificacaoDeRescisao.Commands;
using Belvevik.OnPremises.EContador.Domain.Resources;
using System.Threading.Tasks;
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoNotificacaoDeRescisao.Handlers
{
    public class IntegracaoNotificacaoDeRescisaoHandler : CommandHandler<IntegracaoNotificacaoDeRecisaoCommand>
    {
        private readonly ILogging _logging;
        private readonly IApiNotificacaoDeRescisaoRepository _apiNotificacaoDeRescisaoRepository;
        private readonly IIntegracaoNotificacaoDeRescisaoRepository _integracaoNotificacaoDeRescisaoRepository;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IUnitOfWork _unitOfWork;

        public IntegracaoNotificacaoDeRescisaoHandler(IBusHandler bus,
                                                      ILogging logging,
                                                      IApiNotificacaoDeRescisaoRepository apiNotificacaoDeRescisaoRepository,
                                                      IClientConfigRepository clientConfigRepository,
                                                      IIntegracaoNotificacaoDeRescisaoRepository integracaoNotificacaoDeRescisaoRepository,
                                                      IUnitOfWork unitOfWork)
                                                      : base(bus)
        {
            _logging = logging;
            _apiNotificacaoDeRescisaoRepository = apiNotificacaoDeRescisaoRepository;
            _clientConfigRepository = clientConfigRepository;
            _integracaoNotificacaoDeRescisaoRepository = integracaoNotificacaoDeRescisaoRepository;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// The null check throws into the catch below, so a null message ends as a logged exception
        /// and a false result rather than an exception to the caller.
        /// </summary>
        public override Task Handle(IntegracaoNotificacaoDeRecisaoCommand message)
        {
            try
            {
                if (message == null)
                    throw new ArgumentException($"{GetType().Name} is required.");

                // ToList makes one pass over the repository result, so the Any check and
                // FirstOrDefault below both work on that same list.
                var lstClienteConfig = _clientConfigRepository.GetClienteConfig().ToList();
                // With no configuration there is no CRM code or CNPJ to query with, so this
                // returns true without logging the start or end messages.
                if (!lstClienteConfig.Any())
                    return Task.FromResult(true);

                _logging.Debug(nameof(IntegracaoNotificacaoDeRescisaoHandler), "Iniciando integração notificação de rescisão. ");

                // The list is non-empty at this point, so this passes its first element; any
                // further configurations are ignored.
                SalvarNotificacaoDeRescisaoNoBanco(lstClienteConfig.FirstOrDefault());

                _logging.Debug(nameof(IntegracaoNotificacaoDeRescisaoHandler), "Integração de notificação de rescisão finalizada com sucesso.");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed to this TrackException overload, unlike the
                // exception object passed in SalvarNotificacaoDeRescisaoNoBanco.
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Saves one downloaded notification; it runs inside the transaction opened by
        /// SalvarNotificacaoDeRescisaoNoBanco.
        /// </summary>
        private void SalvarNotificacoes(ApiNotificacaoDeRescisaoResponse objResponseRescisao)
        {
            _integracaoNotificacaoDeRescisaoRepository.SalvarNotificacao(objResponseRescisao);
        }

        /// <summary>
        /// Runs the whole download-and-save batch as one transaction: BeginTransaction, one save
        /// per item, then Commit, or RollBack on the first exception.
        /// </summary>
        private void SalvarNotificacaoDeRescisaoNoBanco(ClienteConfig clienteConfig)
        {
            try
            {
                _unitOfWork.BeginTransaction();

                // CodigoCrm and Cnpj are converted to strings for the API call; a null result is
                // replaced by an empty list, so the loop runs zero times and the empty transaction
                // is still committed.
                foreach (var item in _apiNotificacaoDeRescisaoRepository.BaixarNotificacaoDeRecissao(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString()) ?? new System.Collections.Generic.List<ApiNotificacaoDeRescisaoResponse>())
                {
                    SalvarNotificacoes(item);
                }
                _unitOfWork.Commit();
            }
            catch (Exception ex)
            {
                // The first exception stops the loop and rolls back the transaction begun above,
                // along with any saves it already holds; the exception is logged here and not
                // rethrown.
                _unitOfWork.RollBack();

                _logging.TrackException(GetType().Name, ex);
            }
        }
    }
}
