/*
 * Handles one user inclusion. Inside a unit-of-work transaction it posts the user to the API, uses
 * IRetornoIntegracao to turn the raw reply into a log message and a StatusIntegracao, stores that
 * status on the local user row, sends an IntegracaoLogCommand with the message, and commits. An
 * empty reply counts as success, which RetornaSituacao maps to NaoIniciado. On any exception the
 * transaction is rolled back, the exception message goes both to the integration log command and
 * to ILogging, and the Task result is false.
 */
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Commands;
using System;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Resources;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Handlers
{
    public class IntegracaoUsuarioIncludeHandler : CommandHandler<IntegracaoUsuarioIncludeCommand>
    {
        private readonly ILogging _logging;
        private readonly IApiUsuarioRepository _apiUsuarioRepository;
        private readonly IIntegracaoUsuarioRepository _integracaoUsuarioRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRetornoIntegracao _retornoIntegracao;
        /// <summary>
        /// Set once in the constructor and used as the source name in every ILogging call and in
        /// the null-message error text.
        /// </summary>
        private string _typeName;

        public IntegracaoUsuarioIncludeHandler(IBusHandler bus,
                                               ILogging logging,
                                               IApiUsuarioRepository apiUsuarioRepository,
                                               IIntegracaoUsuarioRepository integracaoUsuarioRepository,                                               
                                               IUnitOfWork unitOfWork,
                                               Contracts.Resources.Api.IRetornoIntegracao retornoIntegracao)
                                               : base(bus)
        {
            _typeName = nameof(IntegracaoUsuarioIncludeHandler);
            _logging = logging;
            _apiUsuarioRepository = apiUsuarioRepository;
            _integracaoUsuarioRepository = integracaoUsuarioRepository;
            _unitOfWork = unitOfWork;
            _retornoIntegracao = retornoIntegracao;
        }

        public override Task Handle(IntegracaoUsuarioIncludeCommand message)
        {
            // A null message is logged and answered with false before any transaction starts, so
            // there is nothing to roll back.
            if (message == null)
            {
                var ex = new ArgumentException($"{_typeName} is required.");
                _logging.TrackException(_typeName, ex);
                return Task.FromResult(false);
            }

            try
            {
                // The transaction covers the status update; the API call inside it is not
                // something RollBack can undo.
                _unitOfWork.BeginTransaction();

                var retorno = _apiUsuarioRepository.AddApiUsuario(message.Entity.clienteCrm, message.Entity.clienteCnpj, message.Entity.usuarioRequest);
                // The message is computed before the status update so that a failed update can
                // overwrite it with the table-error text.
                var mensagemRetorno = _retornoIntegracao.RetornaApi(retorno, message.Entity.IntegracaoComando);

                // RetornaSituacao maps the reply to the stored status: an empty reply or "No
                // message available" gives NaoIniciado, and any other text gives ErroAtualizacao
                // for Alterar or ErroInclusao for the remaining non-Excluir commands.
                if (!UpdateSituacao(_retornoIntegracao.RetornaSituacao(retorno, message.Entity.IntegracaoComando), message.Entity.UsuarioId))
                {
                    // A false return from the repository Update replaces the API message, so the
                    // log records the table failure instead of the API outcome.
                    mensagemRetorno = IntegracaoResource.MessageErroAoAtualizarUsuarioTabela;
                }
                // The three trailing defaults are null because the parameters are int?, so this
                // log entry carries no empresa, documento, contrato or funcionário id.
                Log((int)message.Entity.IntegracaoComando, message.Entity.UsuarioId, default, message.Entity.ProempConfigId, mensagemRetorno, default, default, default);
                // Reached only if no call above threw, so a failed Update still commits and
                // returns true, with the failure shown only in the logged message.
                _unitOfWork.Commit();
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBack();

                // The integration log records the raw exception message for this user and
                // ProempConfig after the rollback.
                Log((int)message.Entity.IntegracaoComando, message.Entity.UsuarioId, default, message.Entity.ProempConfigId, ex.Message, default, default, default);
                _logging.TrackException(_typeName, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Stores the given status on the user row identified by usuarioIntegracaoId and passes on
        /// the repository's success flag.
        /// </summary>
        private bool UpdateSituacao(Contracts.Enums.StatusIntegracao situacao, int usuarioIntegracaoId)
        {
            return _integracaoUsuarioRepository.Update(situacao, usuarioIntegracaoId);
        }

        /// <summary>
        /// Sends an integration log entry on the bus; the eight arguments are forwarded in order,
        /// and the command's last three parameters always receive default.
        /// </summary>
        private void Log(int idComandoIntegracao,
                         int? idUsuario,
                         int? idEmpresa,
                         int? idProemp,
                         string mensagem,
                         int? idDocumento,
                         int? idContrato,
                         int? idFuncionario)
        {
            bus.SendCommand(new IntegracaoLog.Commands.IntegracaoLogCommand(
                idComandoIntegracao,
                idUsuario,
                idEmpresa,
                idProemp,
                mensagem,
                idDocumento,
                idContrato,
                idFuncionario,
                default,
                default,
                default));
        }
    }
}
