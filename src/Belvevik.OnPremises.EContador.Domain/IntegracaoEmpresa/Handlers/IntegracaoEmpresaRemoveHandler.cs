/*
 * Handles a company-removal command by calling the companies API and then changing the local
 * integration row inside one unit-of-work transaction. An empty API reply counts as success and
 * deletes the row; any other reply is turned into a status that is written to the row. One log
 * command goes on the bus either way, with a message that falls back to a table-error text when
 * the local change fails. Exceptions roll back and produce a logged false result.
 */
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands;
using Belvevik.OnPremises.EContador.Domain.Resources;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Handlers
{
    public class IntegracaoEmpresaRemoveHandler : CommandHandler<IntegracaoEmpresaRemoveCommand>
    {
        private readonly ILogging _logging;
        private readonly IApiEmpresasRepository _apiEmpresasRepository;
        private readonly IIntegracaoEmpresaRepository _integracaoEmpresaRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRetornoIntegracao _retornoIntegracao;
        /// <summary>
        /// Fixed name used as the logging source for every message from this handler.
        /// </summary>
        private string _typeName;

        public IntegracaoEmpresaRemoveHandler(IBusHandler bus,
                                               ILogging logging,
                                               IApiEmpresasRepository apiEmpresasRepository,
                                               IIntegracaoEmpresaRepository integracaoEmpresaRepository,
                                               IUnitOfWork unitOfWork,
                                               IRetornoIntegracao retornoIntegracao) : base(bus)
        {
            _typeName = "IntegracaoEmpresaRemoveHandler";
            _logging = logging;
            _apiEmpresasRepository = apiEmpresasRepository;
            _integracaoEmpresaRepository = integracaoEmpresaRepository;
            _unitOfWork = unitOfWork;
            _retornoIntegracao = retornoIntegracao;
        }

        /// <summary>
        /// Returns true whenever the work committed, even if the API reported an error, because
        /// that outcome is recorded in the row's status and the log. False means a null message or
        /// an exception.
        /// </summary>
        public override Task Handle(IntegracaoEmpresaRemoveCommand message)
        {
            // The null check sits outside the try because the catch block reads message.Entity and
            // would fail on a null message.
            if (message == null)
            {
                var ex = new ArgumentException(_typeName + " is required.");
                _logging.TrackException(_typeName, ex);
                return Task.FromResult(false);
            }

            try
            {
                // The transaction opens before the remote call, so an exception from the API also
                // reaches the rollback below.
                _unitOfWork.BeginTransaction();

                string result = _apiEmpresasRepository.RemoveApiEmpresas(message.Entity.clienteCrm, message.Entity.clienteCnpj, message.Entity.empresaRequest);
                string mensagem;

                // The default log text comes from the raw API reply. It is overwritten only when
                // the local delete or update reports failure.
                mensagem = _retornoIntegracao.RetornaApi(result, message.Entity.IntegracaoComando);
                
                // An empty or whitespace-only reply means the API accepted the removal, so the
                // local integration row is deleted instead of updated.
                if (string.IsNullOrWhiteSpace(result))
                {
                    // Remove returns false when the row could not be deleted; the log then carries
                    // the table-delete error text instead of the API text.
                    if (!_integracaoEmpresaRepository.Remove(message.Entity.EmpresaIntegracaoId))
                    {
                        mensagem = IntegracaoResource.MessageErroAoExluirEmpresaTabela;
                    }
                }
                else
                {
                    // A non-empty reply is mapped, together with the command, to a status that is
                    // stored on the row that stays in place.
                    StatusIntegracao situacao = _retornoIntegracao.RetornaSituacao(result, message.Entity.IntegracaoComando);

                    if (!UpdateSituacao(situacao, message.Entity.EmpresaIntegracaoId))
                    {
                        mensagem = IntegracaoResource.MessageErroAoAtualizarEmpresaTabela;
                    }
                }

                // The company integration id goes in the idEmpresa slot of the log; no user,
                // document, contract or employee id is sent.
                Log((int)message.Entity.IntegracaoComando, null, message.Entity.EmpresaIntegracaoId, message.Entity.ProempConfigId, mensagem);

                _unitOfWork.Commit();

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Rolls back and logs the exception message with the same command, company and
                // Proemp ids as the normal path.
                _unitOfWork.RollBack();
                Log((int)message.Entity.IntegracaoComando, null, message.Entity.EmpresaIntegracaoId, message.Entity.ProempConfigId, ex.Message);
                _logging.TrackException(_typeName, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Returns the repository's success flag, which decides whether the update-error message
        /// replaces the API text.
        /// </summary>
        private bool UpdateSituacao(StatusIntegracao situacao, int empresaIntegracaoId)
        {
            return _integracaoEmpresaRepository.Update(situacao, empresaIntegracaoId);
        }

        /// <summary>
        /// Wraps the arguments in an IntegracaoLogCommand and sends it on the bus inherited from
        /// CommandHandler.
        /// </summary>
        private void Log(int idComandoIntegracao, int? idUsuario, int? idEmpresa, int? idProemp, string mensagem, int? idDocumento = null, int? idContrato = null, int? idFuncionario = null)
        {
            bus.SendCommand(new Domain.IntegracaoLog.Commands.IntegracaoLogCommand(
                    idComandoIntegracao, idUsuario, idEmpresa, idProemp, mensagem, idDocumento, idContrato, idFuncionario)
            );
        }
    }
}
