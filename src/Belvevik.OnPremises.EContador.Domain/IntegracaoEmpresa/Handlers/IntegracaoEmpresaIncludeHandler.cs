/*
 * Handles one company include command inside a unit-of-work transaction. It posts the company to
 * the API through _apiEmpresasRepository and passes the JSON response to _retornoIntegracao, which
 * yields both a return message and a status. The status is written to the company integration
 * table, an integration log command is sent over the bus, and the transaction is committed. Any
 * exception rolls the transaction back, still sends a log command carrying the exception text, and
 * is tracked. The handler reports success or failure as a completed task of true or false.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using Belvevik.OnPremises.EContador.Domain.Resources;
using System;
using System.Threading.Tasks;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;


namespace Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Handlers
{
    public class IntegracaoEmpresaIncludeHandler : CommandHandler<IntegracaoEmpresaIncludeCommand>
    {
        private readonly ILogging _logging;
        private readonly IApiEmpresasRepository _apiEmpresasRepository;
        private readonly IIntegracaoEmpresaRepository _integracaoEmpresaRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRetornoIntegracao _retornoIntegracao;
        private readonly string _typeName = "IntegracaoEmpresaIncludeHandler";

        public IntegracaoEmpresaIncludeHandler(IBusHandler bus,
            ILogging logging,
            IApiEmpresasRepository apiEmpresasRepository,
            IIntegracaoEmpresaRepository integracaoEmpresaRepository,
            IUnitOfWork unitOfWork,
            IRetornoIntegracao retornoIntegracao)
            : base(bus)
        {
            _logging = logging;
            _apiEmpresasRepository = apiEmpresasRepository;
            _integracaoEmpresaRepository = integracaoEmpresaRepository;
            _unitOfWork = unitOfWork;
            _retornoIntegracao = retornoIntegracao;
        }

        /// <summary>
        /// The task result is true only when the whole sequence reaches Commit; a null message or
        /// any exception yields false.
        /// </summary>
        public override Task Handle(IntegracaoEmpresaIncludeCommand message)
        {
            //Envia integração de empresa para a API API-CRM
            if (message == null)
            {
                var messageError = new ArgumentException($"{_typeName} is required.");
                _logging.TrackException(_typeName, messageError);
                return Task.FromResult(false);
            }

            try
            {
                // The transaction is opened before the API call, so the status update and the log
                // dispatch all fall between this call and Commit or RollBack.
                _unitOfWork.BeginTransaction();

                var empresaFinalJson = _apiEmpresasRepository.AddApiEmpresas(message.Entity.clienteCrm
                                                                            , message.Entity.clienteCnpj
                                                                            , message.Entity.empresaRequest);

                // The message and the status below are both derived from the same response and
                // command, so they describe the same outcome.
                var mensagemRetorno = _retornoIntegracao.RetornaApi(empresaFinalJson, message.Entity.IntegracaoComando);

                var status = _retornoIntegracao.RetornaSituacao(empresaFinalJson, message.Entity.IntegracaoComando);

                // When the table update returns false, the API message is replaced with the
                // resource error text, but the transaction is still committed and the result is
                // still true.
                if (!UpdateSituacao(status, message.Entity.EmpresaIntegracaoId))
                {
                    mensagemRetorno = IntegracaoResource.MessageErroAoAtualizarEmpresaTabela;
                }

                // The enum command is cast to its int value, and the company integration id fills
                // the company slot of the log. The user, document, contract and employee ids are
                // null.
                Log((int)message.Entity.IntegracaoComando, null, message.Entity.EmpresaIntegracaoId, message.Entity.ProempConfigId, mensagemRetorno, null, null, null);

                _unitOfWork.Commit();

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // The rollback runs first, and the error log is then sent with the exception
                // message as its text.
                _unitOfWork.RollBack();

                Log((int)message.Entity.IntegracaoComando, null, message.Entity.EmpresaIntegracaoId, message.Entity.ProempConfigId, $"{ex.Message}", null, null, null);

                _logging.TrackException(_typeName, $"{ex.Message}");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Returns the repository's own success flag, which Handle uses to decide whether to swap
        /// in the error message.
        /// </summary>
        private bool UpdateSituacao(Contracts.Enums.StatusIntegracao situacao, int empresaIntegracaoId)
        {
            return _integracaoEmpresaRepository.Update(situacao, empresaIntegracaoId);
        }

        /// <summary>
        /// Forwards its arguments to IntegracaoLogCommand in the same order. The last three
        /// constructor slots, which the employee handler fills with vacation forecast, vacation and
        /// event ids, are always null here.
        /// </summary>
        private void Log(int idComandoIntegracao
                        , int? idUsuario
                        , int? idEmpresa
                        , int? idProemp
                        , string mensagem
                        , int? idDocumento
                        , int? idContrato
                        , int? idFuncionario)
        {
            bus.SendCommand(new IntegracaoLogCommand(idComandoIntegracao,
                idUsuario,
                idEmpresa,
                idProemp,
                mensagem,
                idDocumento,
                idContrato,
                idFuncionario,
                null,
                null, 
                null
            ));
        }
    }
}
