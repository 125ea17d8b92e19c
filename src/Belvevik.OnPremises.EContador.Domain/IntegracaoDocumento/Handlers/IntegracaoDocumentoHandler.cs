/*
 * Pushes pending documents and their files to the documents API one at a time and records each
 * result locally. Handle checks the message and the client and Proemp configuration, then calls
 * IntegrarDocumentos with the first configuration row of each. For each document a request is
 * prepared: a missing file marks the record as failed, and a document with command incluir is sent
 * inside its own transaction. Status is derived from the API error text by IRetornoIntegracao, and
 * the temporary file is then cleaned up according to that status. Log entries are sent as
 * IntegracaoLogCommand messages on the bus, and failures end in a task carrying false or in a
 * logged exception.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using System.Threading.Tasks;
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.IntegracaoDocumento.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoDocumento;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Utilidades;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoDocumento.Handlers
{
    public class IntegracaoDocumentoHandler : CommandHandler<IntegracaoDocumentoCommand>
    {
        private readonly ILogging _logging;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IIntegracaoDocumentosRepository _integracaoDocumentosRepository;
        private readonly IApiDocumentosRepository _apiDocumentosRepository;
        private readonly IRetornoIntegracao _retornoIntegracao;
        private readonly IDocumentoRequest _documentoRequest;
        private readonly IUtilidadesDiversas _utilidadesDiversas;
        /// <summary>
        /// Fixed name used as the logging source; unlike GetType().Name, it stays the same if the
        /// class is subclassed.
        /// </summary>
        private string _typeName;

        public IntegracaoDocumentoHandler(IBusHandler bus,
                                          ILogging logging,
                                          IClientConfigRepository clientConfigRepository,
                                          IProempConfigRepository proempConfigRepository,
                                          IUnitOfWork unitOfWork,
                                          IIntegracaoDocumentosRepository integracaoDocumentosRepository,
                                          IApiDocumentosRepository apiDocumentosRepository,
                                          IRetornoIntegracao retornoIntegracao,
                                          IDocumentoRequest documentoRequest,
                                          IUtilidadesDiversas utilidadesDiversas) : base(bus)
        {
            _logging = logging;
            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;
            _integracaoDocumentosRepository = integracaoDocumentosRepository;
            _apiDocumentosRepository = apiDocumentosRepository;
            _retornoIntegracao = retornoIntegracao;
            _documentoRequest = documentoRequest;
            _utilidadesDiversas = utilidadesDiversas;
            _typeName = "IntegracaoDocumentoHandler";
        }

        /// <summary>
        /// Returns a task carrying false for a null message or missing configuration, and true once
        /// IntegrarDocumentos has returned. Per-document failures are caught inside that method, so
        /// they do not change this result.
        /// </summary>
        public override Task Handle(IntegracaoDocumentoCommand message)
        {
            try
            {
                // A null message is logged and answered with false directly instead of being
                // thrown.
                if (message == null)
                {
                    var argEx = new ArgumentException(_typeName + " is required.");
                    _logging.TrackException(_typeName, argEx);
                    return Task.FromResult(false);
                }

                // The null-conditional covers a null sequence, and FirstOrDefault covers an empty
                // one; both yield null and stop the run with a logged message.
                var listClienteConfig = _clientConfigRepository.GetClienteConfig()?.FirstOrDefault();
                if (listClienteConfig == null)
                {
                    _logging.TrackException(_typeName, "Os parâmetros de configuração do Cliente estão nulos.");
                    return Task.FromResult(false);
                }

                var listProemp = _proempConfigRepository.GetProempConfig()?.FirstOrDefault();
                if (listProemp == null)
                {
                    _logging.TrackException(_typeName, "Os parâmetros de configuração da ProEmp estão nulos.");
                    return Task.FromResult(false);
                }

                _logging.Debug("IntegracaoDocumentoHandler", "Iniciando integração de documentos.");

                IntegrarDocumentos(listClienteConfig, listProemp);

                _logging.Debug("IntegracaoDocumentoHandler", "Integração de documentos finalizada.");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _logging.TrackException(_typeName, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Each incluir document commits its own transaction. An exception therefore keeps the
        /// documents already committed, rolls back only the current one and skips all remaining
        /// documents.
        /// </summary>
        private void IntegrarDocumentos(ClienteConfig listClienteConfig, ProempConfig listProemp)
        {
            try
            {
                var documentos = _integracaoDocumentosRepository.GetDocumentos();

                foreach (var valor in documentos)
                {
                    var documentoRequest = _documentoRequest.PrepararDocumentoRequest(valor);

                    // An empty or whitespace-only Arquivo means the file could not be read or
                    // converted. The record is marked ErroConexao outside any transaction, and the
                    // loop continues with the next document.
                    if (string.IsNullOrWhiteSpace(documentoRequest.Arquivo))
                    {
                        UpdateStatusIntegracao(StatusIntegracao.ErroConexao, valor.DocumentoExternoId);
                        // DocumentoExternoId must be numeric for the log. A value such as "A12"
                        // makes int.Parse throw, which jumps to the catch and ends the whole loop.
                        Log((int)valor.IntegracaoComando, null, null, listProemp.ProempConfigId, $"Arquivo '{valor.CaminhoArquivo}' não encontrado/convertido.", int.Parse(valor.DocumentoExternoId));
                    }
                    else
                    {
                        // Only documents with command incluir are sent. Documents with a readable
                        // file and any other command are left untouched and are not logged.
                        if (valor.IntegracaoComando == Contracts.Enums.ComandoIntegracao.incluir)
                        {
                            // The transaction spans the API call, the status update, the log
                            // command and the file cleanup for this single document.
                            _unitOfWork.BeginTransaction();

                            ApiDocumentosResponse result = _apiDocumentosRepository.CadastrarAtualizarApiDocumentos(listClienteConfig.CodigoCrm.ToString(), listClienteConfig.Cnpj.ToString(), valor.SistemaOrigem, documentoRequest);

                            // The API's error text and the command decide the status; a null
                            // MensagemErro is passed through as it stands.
                            StatusIntegracao situacao = _retornoIntegracao.RetornaSituacao(result.MensagemErro, valor.IntegracaoComando);

                            UpdateStatusIntegracao(situacao, valor.DocumentoExternoId);
                            // The logged message is the text that RetornaApi builds from the same
                            // error text, tagged with the numeric document id.
                            Log((int)valor.IntegracaoComando, null, null, listProemp.ProempConfigId, _retornoIntegracao.RetornaApi(result.MensagemErro, valor.IntegracaoComando), int.Parse(valor.DocumentoExternoId));

                            // Whether the temporary file at CaminhoArquivo is deleted depends on
                            // the status just derived; this runs before Commit.
                            _utilidadesDiversas.ExclusaoArquivoIntegracaoTemporario(situacao, valor.CaminhoArquivo);

                            _unitOfWork.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs with command incluir and no document id, so the entry does not say which
                // document failed.
                _unitOfWork.RollBack();
                Log((int)ComandoIntegracao.incluir, null, null, listProemp.ProempConfigId, ex.Message);
                _logging.TrackException(GetType().Name, ex);
            }
        }

        /// <summary>
        /// Wraps the arguments in an IntegracaoLogCommand and sends it on the bus inherited from
        /// CommandHandler.
        /// </summary>
        private void Log(int idComandoIntegracao, int? idUsuario, int? idEmpresa, int? idProemp, string mensagem, int? idDocumento = null, int? idContrato = null, int? idFuncionario = null)
        {
            bus.SendCommand(new IntegracaoLogCommand(
                    idComandoIntegracao, idUsuario, idEmpresa, idProemp, mensagem, idDocumento, idContrato, idFuncionario)
            );
        }

        /// <summary>
        /// Passes the repository an entity carrying only the new status and the external document
        /// id; all its other properties keep their default values.
        /// </summary>
        private void UpdateStatusIntegracao(StatusIntegracao situcao, string idDocumento)
        {
            _integracaoDocumentosRepository.Update(
                new IntegracaoDocumentos
                {
                    Situacao = situcao,
                    DocumentoExternoId = idDocumento
                }
            );
        }
    }
}
