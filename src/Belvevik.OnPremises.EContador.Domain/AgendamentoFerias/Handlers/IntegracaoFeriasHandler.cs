/*
 * Synchronises vacation schedules between the local database and the remote API in two passes.
 * Handle reads the client and ProEmp configuration and keeps the first ProEmp entry in
 * _proempConfig for Log. It then downloads new schedules, and afterwards pushes every record
 * returned for processing back to the API. BaixarAgendamentos stores each downloaded schedule,
 * resolves its local id, and sends schedules lacking an acquisition period to ProcessarEntidade as
 * deletions. ProcessarEntidade picks the API call from the record's command, then writes the
 * derived status and a log entry inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.AgendamentoFerias.Commands;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.AgendamentoFerias.Handlers
{
    public class IntegracaoFeriasHandler : CommandHandler<IntegracaoFeriasCommand>
    {
        private readonly ILogging _logging;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IApiIntegracaoFeriasRepository _apiIntegracaoFeriasRepository;
        private readonly IIntegracaoFeriasRepository _integracaoFeriasRepository;
        private readonly IFeriasRequest _feriasRequest;
        /// <summary>
        /// Set by Handle on each run before any call to Log, which reads its ProempConfigId; it is
        /// the only per-run state the private methods share.
        /// </summary>
        private ProempConfig _proempConfig;


        public IntegracaoFeriasHandler(
                IBusHandler bus,
                ILogging logging,
                IClientConfigRepository clientConfigRepository,
                IProempConfigRepository proempConfigRepository,
                IUnitOfWork unitOfWork,
                IApiIntegracaoFeriasRepository apiIntegracaoFeriasRepository,
                IIntegracaoFeriasRepository integracaoFeriasRepository,
                IFeriasRequest feriasRequest
                )
            : base(bus)
        {

            _logging = logging;
            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;
            _apiIntegracaoFeriasRepository = apiIntegracaoFeriasRepository;
            _integracaoFeriasRepository = integracaoFeriasRepository;
            _feriasRequest = feriasRequest;
        }

        /// <summary>
        /// Returns Task.FromResult of a bool, so the outcome is visible only to callers that treat
        /// the task as Task&lt;bool&gt;. Every exception is caught here, logged by message and
        /// turned into false, including the one from the null-message check.
        /// </summary>
        public override Task Handle(IntegracaoFeriasCommand message)
        {
            try
            {
                if (message == null)
                    throw new ArgumentException(GetType().Name + " is required.");



                // Inicio - Cliente
                var clienteConfig = _clientConfigRepository.GetClienteConfig().ToList();
                // A missing client configuration ends the run as a success (true) without touching
                // the API, whereas a missing ProEmp configuration returns false.
                if (!clienteConfig.Any())
                    return Task.FromResult(true);

                // Fim - Cliente

                // Inicio - Proemp
                var proempConfig = _proempConfigRepository.GetProempConfig().ToList();
                if (!proempConfig.Any())
                    return Task.FromResult(false);
                // Only the first ProEmp entry is used; the fallback to a new ProempConfig applies
                // only when that first entry is itself null.
                _proempConfig = proempConfig.FirstOrDefault() ?? new ProempConfig();
                // Fim - Proemp


                _logging.Debug(GetType().Name, "Iniciando integração de agendamento de férias.");

                #region Baixar Agendamento

                // Download runs first and catches its own exceptions, so ProcessarAgendamentos
                // still runs when the download fails; both passes use only the first client
                // configuration.
                BaixarAgendamentos(clienteConfig.FirstOrDefault());
                #endregion

                #region Processar Agendamento
                ProcessarAgendamentos(clienteConfig.FirstOrDefault());
                #endregion


                _logging.Debug(GetType().Name, "Integração  de agendamento de férias finalizada com sucesso.");

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Stores all downloaded schedules in one transaction, then looks up each stored record's
        /// local id and logs its import in a second one. Records with a missing acquisition start
        /// or end then go one by one to ProcessarEntidade with the delete command, but only when at
        /// least one record was stored in this run.
        /// </summary>
        private void BaixarAgendamentos(ClienteConfig clienteConfig)
        {
            try
            {
                //  - Criar validação visto que o endpoint poderá retornar nulo
                IEnumerable<ApiFeriasResponse> agendamentos = _apiIntegracaoFeriasRepository.BaixarAgendamentos(
                        clienteConfig.CodigoCrm.ToString()
                        , clienteConfig.Cnpj.ToString()
                        ) ?? new List<ApiFeriasResponse>();

                // An empty download returns before any transaction is opened.
                if (agendamentos == null || !agendamentos.Any())
                    return;

                // One transaction covers every insert, so an exception on any record rolls back
                // all inserts of this download in the catch below.
                _unitOfWork.BeginTransaction();
                List<IntegracaoFerias> lstSave = new List<IntegracaoFerias>();
                List<IntegracaoFerias> lstDelete = new List<IntegracaoFerias>();
                foreach (ApiFeriasResponse agendamento in agendamentos)
                {
                    _logging.Info(GetType().Name, "Importando agendamento de férias funcionário: "
                                                            + agendamento.Empresa.EmpresaCodigo
                                                            + "-"
                                                            + agendamento.Funcionario.FuncionarioCodigo
                                                            + " ...");

                    IntegracaoFerias perva = _feriasRequest.ConverterApiParaPerva(agendamento);
                    //  - Caso o aquisitivo seja nulo ou a previsão de férias retornou nula, cancelar o envio do agendamento.
                    bool excluirFerias = perva.AquisitivoAte == null || perva.AquisitivoDe == null;
                    
                    //  - Verificar se salvou por duplicidade de empresa-funcionario.data inicio e data fim de uma ferias
                    if (_integracaoFeriasRepository.Incluir(perva))
                        lstSave.Add(perva);

                    // The command and note are set after Incluir has run, on the same object
                    // ProcessarEntidade later receives; a record that Incluir rejected is still
                    // added to lstDelete.
                    if (excluirFerias)
                    {
                        perva.IntegracaoComandoId = FeriasComandos.ExcluirAgendamento;
                        perva.Anotacao = "Agendamento excluído por não possuir previsão de férias enviada para eContador.";
                        lstDelete.Add(perva);
                    }
                }
                // Commits the inserts; the id lookups and import logs below run in a separate
                // transaction.
                _unitOfWork.Commit();

                // Both the id lookup and the deletion pass are skipped when nothing was stored,
                // even if lstDelete has entries.
                if (lstSave.Count > 0)
                {
                    // - Gravar o Id de Ferias e Empresa e Funcionário pois a tabela esta sem o parametro ferias_pidferiascli
                    _unitOfWork.BeginTransaction();
                    foreach (IntegracaoFerias item in lstSave)
                    {
                        // FeriasId is filled from the stored row by its integrator id, so the
                        // import log and any later ProcessarEntidade call on the same object carry
                        // the local id.
                        item.FeriasId = _integracaoFeriasRepository.RetornarId(item.FeriasIntegradorId);
                        //Logar Importar os agendamentos
                        Log($"Baixou Agendamento de Férias-{DateTime.Now}", item.EmpresaId, item.FuncionarioId, item.FeriasId);
                    }
                    

                    _unitOfWork.Commit();

                    if (lstDelete.Count > 0)
                    {
                        //Processar Agnedamento de Ferias
                        foreach (IntegracaoFerias item in lstDelete)
                        {
                            // ProcessarEntidade opens its own transaction and catches its own
                            // errors, so one failed deletion does not stop the others.
                            ProcessarEntidade(clienteConfig, item);
                        }
                    }
                } 
            }
            catch (Exception e)
            {
                
                // Rolls back through the unit of work and logs the full exception; nothing is
                // rethrown, so Handle still processes records and can report success.
                _unitOfWork.RollBack();
                _logging.TrackException(GetType().Name, e);
            }
        }

        /// <summary>
        /// Sends each record from RetornarProcessamento through ProcessarEntidade one at a time; a
        /// null result is treated as empty.
        /// </summary>
        private void ProcessarAgendamentos(ClienteConfig clienteConfig)
        {
            try
            {
                //  - Pendentes e erro
                IEnumerable<IntegracaoFerias> confirmarAgendamento = _integracaoFeriasRepository.RetornarProcessamento() ?? new List<IntegracaoFerias>();

                // ProcessarEntidade catches its own failures, so the catch below is reached only
                // if fetching or enumerating the records throws.
                foreach (IntegracaoFerias entidade in confirmarAgendamento)
                {
                    ProcessarEntidade(clienteConfig,entidade);
                }
                
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
            }
        }

        /// <summary>
        /// Sends one record's command to the API, then stores the resulting status and a log entry
        /// in a single transaction. The branch's status is used only when the response reports no
        /// error; otherwise the record keeps its current StatusIntegradorId. A command matching no
        /// branch makes no API call and keeps Pendente.
        /// </summary>
        private void ProcessarEntidade(ClienteConfig clienteConfig, IntegracaoFerias entidade)
        {
            try
            {
                _unitOfWork.BeginTransaction();

                _logging.Info(GetType().Name, "Processando agendamento de férias funcionário: "
                                                            + entidade.EmpresaCodigo
                                                            + "-"
                                                            + entidade.FuncionarioCodigo
                                                            + " ...");

                FeriasStatus statusIntegracao = FeriasStatus.Pendente;

                ApiFeriasResponse response = new ApiFeriasResponse();
                if (entidade.IntegracaoComandoId == FeriasComandos.ConfirmarAgendamento)
                {
                    object objRequest = _feriasRequest.ConverterPervaParaApiConfitmarAgendamento(entidade);

                    response = _apiIntegracaoFeriasRepository.ConfirmarAgendamento(
                        clienteConfig.CodigoCrm.ToString(),
                        clienteConfig.Cnpj.ToString(),
                        objRequest
                    );
                    statusIntegracao = FeriasStatus.Confirmado;
                }

                else if (entidade.IntegracaoComandoId == FeriasComandos.ConfirmarFerias)
                {
                    ApiFeriasConfirmarRequest objRequest = _feriasRequest.ConverterPervaParaApi(entidade);

                    // A non-blank Observacao triggers an extra ConfirmarAgendamento call with the
                    // same request first; its message is logged here because response is
                    // overwritten by the next call.
                    if (!string.IsNullOrWhiteSpace(entidade.Observacao))
                    {
                        response = _apiIntegracaoFeriasRepository.ConfirmarAgendamento(
                                        clienteConfig.CodigoCrm.ToString(),
                                        clienteConfig.Cnpj.ToString(),
                                        objRequest
                                    );
                        Log(response.MensagemLog, entidade.EmpresaId, entidade.FuncionarioId, entidade.FeriasId);
                    }

                    // Only this call's Erro flag decides the final status; a failure of the
                    // preceding call shows up only in its own log entry.
                    response = _apiIntegracaoFeriasRepository.ConfirmarFerias(
                                clienteConfig.CodigoCrm.ToString(),
                                clienteConfig.Cnpj.ToString(),
                                objRequest
                            );

                    statusIntegracao = FeriasStatus.Finalizado;
                }

                else if (entidade.IntegracaoComandoId == FeriasComandos.AnularAgendamento)
                {
                    // Annulment and deletion share one API method, which receives the command id
                    // to tell them apart.
                    response = _apiIntegracaoFeriasRepository.AnularCancelarExcluirFerias(
                        clienteConfig.CodigoCrm.ToString(),
                        clienteConfig.Cnpj.ToString(),
                        entidade.FeriasIntegradorId,
                        entidade.IntegracaoComandoId
                    );

                    statusIntegracao = FeriasStatus.Confirmado;
                }

                else if (entidade.IntegracaoComandoId == FeriasComandos.ExcluirAgendamento)
                {
                    response = _apiIntegracaoFeriasRepository.AnularCancelarExcluirFerias(
                        clienteConfig.CodigoCrm.ToString(),
                        clienteConfig.Cnpj.ToString(),
                        entidade.FeriasIntegradorId,
                        entidade.IntegracaoComandoId
                    );

                    statusIntegracao = FeriasStatus.Erro;
                }

                // Example: a ConfirmarFerias record currently Pendente whose response has Erro
                // true stays Pendente; with Erro false it becomes Finalizado.
                statusIntegracao = response.Erro ? entidade.StatusIntegradorId : statusIntegracao;
                _integracaoFeriasRepository.Atualizar(entidade, statusIntegracao);
               
                Log(response.MensagemLog, entidade.EmpresaId, entidade.FuncionarioId, entidade.FeriasId);
                
                // The status update commits here; on an exception the catch rolls back the unit of
                // work, but API calls already made are not reversed by it.
                _unitOfWork.Commit();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBack();
                _logging.TrackException(GetType().Name, e);
            }
        }

        /// <summary>
        /// Sends an IntegracaoLogCommand on the bus with command id 0, the company, employee and
        /// vacation ids, and the ProempConfigId from _proempConfig; the other slots are null.
        /// _proempConfig must already be set by Handle.
        /// </summary>
        private void Log(string mensagem, int idEmpresa, int idFuncionario, int idFerias)
        {
            bus.SendCommand(new IntegracaoLogCommand(
                0
                , null
                , idEmpresa
                , _proempConfig.ProempConfigId
                , mensagem
                , null
                , null
                , idFuncionario
                , null
                , idFerias
                , null
                ));
        }
    }
}
