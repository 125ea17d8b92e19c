/*
 * Sends pending employee-contract integrations to the contracts API as one batch and records the
 * outcome locally. Handle loads the client and Proemp configuration, takes the first entry of each
 * and calls IntegrarContratos. That method fetches the pending records, builds one request and
 * posts it. Then, inside one unit-of-work transaction, it updates every record's status and sends
 * one log command per record through the bus. Failures are logged and returned as a completed task
 * carrying false instead of being rethrown.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos;
using Belvevik.OnPremises.EContador.Domain.IntegracaoContrato.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using System.Threading.Tasks;
using System;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoContrato;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoContrato.Handlers
{
    public class IntegracaoContratosHandler : CommandHandler<IntegracaoContratosCommand>
    {
        private readonly ILogging _logging;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IIntegracaoContratosRepository _integracaoContratosRepository;
        private readonly IApiContratosRepository _apiContratosRepository;
        private readonly IContratoRequest _contratoRequest;

        public IntegracaoContratosHandler(IBusHandler bus,
                                          ILogging logging,
                                          IClientConfigRepository clientConfigRepository,
                                          IProempConfigRepository proempConfigRepository ,
                                          IUnitOfWork unitOfWork,
                                          IIntegracaoContratosRepository integracaoContratosRepository,
                                          IApiContratosRepository apiContratosRepository,
                                          IContratoRequest contratoRequest) : base(bus)
        {
            _logging = logging;
            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;
            _integracaoContratosRepository = integracaoContratosRepository;
            _apiContratosRepository = apiContratosRepository;
            _contratoRequest = contratoRequest;
        }

        /// <summary>
        /// Yields a task holding true when integration ran, or false when configuration is missing
        /// or something threw. Every exception, including the ArgumentException for a null message,
        /// is caught here and reported only through TrackException.
        /// </summary>
        public override Task Handle(IntegracaoContratosCommand message)
        {
            try
            {
                if (message == null)
                    throw new ArgumentException($"{GetType().Name} is required.");

                // Missing client or Proemp configuration returns false without any log entry. When
                // several rows exist, only the first of each is used.
                var listClienteConfig = _clientConfigRepository.GetClienteConfig().ToList();
                if (!listClienteConfig.Any())
                    return Task.FromResult(false);

                var listProemp = _proempConfigRepository.GetProempConfig().ToList();
                if (!listProemp.Any())
                    return Task.FromResult(false);

                _logging.Debug(GetType().Name, $"Iniciando integração de contratos.");

                IntegrarContratos(listClienteConfig.FirstOrDefault(), listProemp.FirstOrDefault());

                _logging.Debug(GetType().Name, $"Integração de contratos finalizada.");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Every exception inside this method is caught and logged here, so Handle still returns
        /// true after a failed integration.
        /// </summary>
        private void IntegrarContratos(ClienteConfig clienteConfig, ProempConfig proempConfig)
        {
            try
            {
                var integracoes = _integracaoContratosRepository.GetIntegracoes();
                var request = _contratoRequest.RetornarContratosRequest(integracoes);
                // A null request means there is nothing to send, so the method returns before any
                // transaction is opened or any status is changed.
                if (request == null)
                    return;

                // The whole batch goes in a single API call identified by the client's CRM code
                // and CNPJ, both converted to strings. The reply is plain text.
                var mensagem = _apiContratosRepository.CadastrarOuAtualizar(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), request);
                // Only an exact match with the success text counts as Ok. Any other reply,
                // including different wording or null, marks every record in the batch as
                // ErroConexao.
                StatusIntegracao situacao = mensagem == "Contrato cadastrado/atualizado com sucesso!" ? StatusIntegracao.Ok : StatusIntegracao.ErroConexao;

                // The transaction opens after the API call, so it covers only the local status
                // updates and not the remote request.
                _unitOfWork.BeginTransaction();

                foreach (var item in integracoes)
                {
                    _logging.Success(GetType().Name, $"Integrando Contrato do Funcionário: {item.EmpresaCodigo}-{item.FuncionarioExternoId} ...");
                    _integracaoContratosRepository.Update(situacao, item.ContratoId);
                    // Each log entry carries the record's own command id and contract id, with the
                    // shared API reply as its message.
                    Log((int)item.IntegracaoComandoId, null, null, proempConfig.ProempConfigId, mensagem, idContrato: item.ContratoId);
                }

                _unitOfWork.Commit();
            }
            catch (Exception ex)
            {
                // An exception in the fetch, the API call or an update lands here. Only one
                // generic log entry is written, with command incluir and no contract id.
                _unitOfWork.RollBack();
                _logging.TrackException(GetType().Name, ex);
                Log((int)ComandoIntegracao.incluir, null, null, proempConfig.ProempConfigId, ex.Message);
            }
        }

        /// <summary>
        /// Wraps the arguments in an IntegracaoLogCommand and sends it on the bus inherited from
        /// CommandHandler; the log is not written directly here.
        /// </summary>
        private void Log(int idComandoIntegracao, int? idUsuario, int? idEmpresa, int? idProemp, string mensagem, int? idDocumento = null, int? idContrato = null, int? idFuncionario = null)
        {
             bus.SendCommand(new IntegracaoLogCommand(
                    idComandoIntegracao, idUsuario, idEmpresa, idProemp, mensagem, idDocumento, idContrato, idFuncionario)
            );
        }
    }
}
