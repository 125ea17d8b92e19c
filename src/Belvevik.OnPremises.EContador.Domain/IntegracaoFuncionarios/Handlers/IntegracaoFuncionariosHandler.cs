/*
 * Sends pending employee integration records to an external employees API and records what
 * happened to each one. Handle reads the client and company configuration, stops quietly if either
 * list is empty, and passes the first entry of each to IntegrarFuncionarios. IntegrarFuncionarios
 * walks the pending records and sends each one, by its command, to the register/update, delete,
 * leave or dismissal method. Each record runs in its own unit-of-work transaction, and every
 * outcome, success or error, is sent through the bus as an IntegracaoLogCommand. Leave and
 * dismissal fall back to register/update when the API replies that the employee was not found, and
 * a successful delete also removes the related vacation forecast, vacation and termination notice
 * records.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoFuncionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.IntegracaoFuncionarios.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoFuncionarios.Handlers
{
    /// <summary>
    /// Handles IntegracaoFuncionariosCommand, but reads nothing from the command beyond a null
    /// check; all input comes from the injected repositories.
    /// </summary>
    public class IntegracaoFuncionariosHandler : CommandHandler<IntegracaoFuncionariosCommand>
    {
        private readonly ILogging _logging;

        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;

        private readonly IIntegracaoFuncionarioRepository _integracaoFuncionarioRepository;
        private readonly IApiFuncionariosRepository _apiFuncionariosRepository;
        /// <summary>
        /// Turns an API response text plus the record's command into a StatusIntegracao, which is
        /// then written back to the pending record or decides whether a delete goes ahead.
        /// </summary>
        private readonly IRetornoIntegracao _retornoIntegracao;
        private readonly IFuncionarioRequest _funcionarioRequest;

        //---Demais Integrações caso funcionario seja excluido---//
        private readonly IIntegracaoNotificacaoDeRescisaoRepository _integracaoNotificacaoDeRescisaoRepository;
        private readonly IIntegracaoPrevisaoFeriasRepository _integracaoPrevisaoFeriasRepository;
        private readonly IIntegracaoFeriasRepository _integracaoFeriasRepository;

        /// <summary>
        /// The bus passed to the base class is the bus that Log later uses to send each
        /// IntegracaoLogCommand.
        /// </summary>
        public IntegracaoFuncionariosHandler(IBusHandler bus,
                                             ILogging logging,
                                             IClientConfigRepository clientConfigRepository,
                                             IProempConfigRepository proempConfigRepository,
                                             IUnitOfWork unitOfWork,
                                             IRetornoIntegracao retornoIntegracao,
                                             IIntegracaoFuncionarioRepository integracaoFuncionarioRepository,
                                             IApiFuncionariosRepository apiFuncionariosRepository,
                                             IFuncionarioRequest funcionarioRequest,

                                             IIntegracaoNotificacaoDeRescisaoRepository integracaoNotificacaoDeRescisaoRepository,
                                             IIntegracaoPrevisaoFeriasRepository integracaoPrevisaoFeriasRepository,
                                             IIntegracaoFeriasRepository integracaoFeriasRepository) : base(bus)
        {
            _logging = logging;

            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;

            _retornoIntegracao = retornoIntegracao;
            _integracaoFuncionarioRepository = integracaoFuncionarioRepository;
            _apiFuncionariosRepository = apiFuncionariosRepository;
            _funcionarioRequest = funcionarioRequest;

            _integracaoNotificacaoDeRescisaoRepository = integracaoNotificacaoDeRescisaoRepository;
            _integracaoPrevisaoFeriasRepository = integracaoPrevisaoFeriasRepository;
            _integracaoFeriasRepository = integracaoFeriasRepository;
        }

        public override Task Handle(IntegracaoFuncionariosCommand message)
        {
            try
            {
                // The ArgumentException is caught by the handler's own catch below, so a null
                // message ends with a false result instead of an exception.
                if (message == null) { throw new ArgumentException($"{GetType().Name} is required."); }

                List<ClienteConfig> clientConfig = _clientConfigRepository.GetClienteConfig().ToList();
                // Missing configuration is not an error: the task completes with true and nothing
                // is integrated.
                if (!clientConfig.Any()) { return Task.FromResult(true); }

                List<ProempConfig> proempConfigList = _proempConfigRepository.GetProempConfig().ToList();
                if (!proempConfigList.Any()) { return Task.FromResult(true); }

                _logging.Debug(GetType().Name, $"Iniciando integração de funcionários.");
                // Only the first ClienteConfig and the first ProempConfig are used, even when
                // several exist.
                IntegrarFuncionarios(clientConfig.FirstOrDefault(), proempConfigList.FirstOrDefault());
                _logging.Debug(GetType().Name, $"Integração de funcionários finalizada.");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Exceptions reach this catch from the configuration reads, from fetching the
                // records, or from the error branch inside the loop. Only the message is logged,
                // and the caller gets a completed task with false rather than a faulted task.
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        private void IntegrarFuncionarios(ClienteConfig clienteConfig, ProempConfig proemp)
        {
            // Records are fetched for the company's Proemp value and handled in ascending
            // FuncionarioId order. OrderBy is deferred, so the query runs when the foreach starts.
            var integracoesFuncionarios = _integracaoFuncionarioRepository.GetIntegracoes(proemp.Proemp).OrderBy(o => o.FuncionarioId);

            foreach (IntegracaoFuncionario funcionario in integracoesFuncionarios)
            {
                // The log is created before the try so the catch can still fill it in and send it
                // when the failure happens before any command method returns.
                LogIntegracao log = new LogIntegracao();

                try
                {
                    // A transaction per record means a failure rolls back only that record's
                    // changes, while records committed earlier in the loop stay committed.
                    _unitOfWork.BeginTransaction();

                    _logging.Success(GetType().Name, $"Integrando Funcionário:({funcionario.IntegracaoComandoId}) {funcionario.EmpresaCodigo}-{funcionario.Codigo} ...");

                    // Include and Update share one path. Any other command value only sets a
                    // message, with no API call and no change to the record.
                    switch (funcionario.IntegracaoComandoId)
                    {
                        case ComandoIntegracao.Include:
                        case ComandoIntegracao.Update:
                            log = FuncionarioCadastrarOuAtualizar(funcionario, clienteConfig, proemp);
                            break;
                        case ComandoIntegracao.Exclude:
                            log = FuncionarioExcluir(funcionario, clienteConfig);
                            break;
                        case ComandoIntegracao.Afastado:
                            log = FuncionarioAfastar(funcionario, clienteConfig, proemp);
                            break;
                        case ComandoIntegracao.Demissao:
                            log = FuncionarioDemitir(funcionario, clienteConfig, proemp);
                            break;

                        default:
                            log.Mensagem = "Comando não reconhecido";
                            break;
                    }

                    // The identifiers are filled in after the switch because the command methods
                    // return a new LogIntegracao that has only Mensagem set.
                    log.FuncionarioId = (int)funcionario.FuncionarioId;
                    log.IntegracaoComandoId = (int)funcionario.IntegracaoComandoId;
                    log.ProempConfigId = proemp.ProempConfigId;
                    Log(log);

                    _unitOfWork.Commit();
                }
                catch (Exception ex)
                {
                    // The rollback discards this record's partial changes, and a new transaction
                    // is then opened only to write the error log. If Log or Commit throws here,
                    // the exception leaves the loop, Handle catches it, and the remaining records
                    // are not processed.
                    _unitOfWork.RollBack();

                    _logging.TrackException(GetType().Name, ex);

                    _unitOfWork.BeginTransaction();
                    log.FuncionarioId = (int)funcionario.FuncionarioId;
                    log.IntegracaoComandoId = (int)funcionario.IntegracaoComandoId;
                    log.ProempConfigId = proemp.ProempConfigId;
                    // The command methods catch their own exceptions, so errors that land here
                    // come from code outside them in the try block, such as the transaction calls
                    // or Log. The raw exception message replaces any earlier Mensagem.
                    log.Mensagem = ex.Message;
                    Log(log);

                    _unitOfWork.Commit();
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Builds the request from the company configuration and the record, sends it, maps the
        /// response to a status and stores that status on the record by FuncionarioId. Failures are
        /// swallowed into Mensagem as "HResult-Message". For example, a null request gives
        /// "-2146233088-Erro ao gerar request api funcionarios Include", because a plain Exception
        /// has that HResult. In that case the status is not updated, yet the outer transaction
        /// still commits.
        /// </summary>
        private LogIntegracao FuncionarioCadastrarOuAtualizar(IntegracaoFuncionario funcionario, ClienteConfig clienteConfig, ProempConfig proempConfig)
        {
            var log = new LogIntegracao();

            try
            {
                ApiFuncionariosCadastroRequest funcionarioRequest = _funcionarioRequest.RetornarFuncionarioCadastroRequest(proempConfig, funcionario);
                if (funcionarioRequest == null) { throw new Exception($"Erro ao gerar request api funcionarios {funcionario.IntegracaoComandoId}"); }

                // A null API response becomes an empty string, so the status mapping and the
                // Contains checks in the sibling methods never receive null.
                var response = _apiFuncionariosRepository.CadastrarOuAtualizar(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), funcionarioRequest) ?? string.Empty;
                var status = _retornoIntegracao.RetornaSituacao(response, funcionario.IntegracaoComandoId);
                _integracaoFuncionarioRepository.Update(status, funcionario.FuncionarioId);

                log.Mensagem = response;
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                log.Mensagem = $"{ex.HResult}-{ex.Message}";
            }

            return log;
        }
        /// <summary>
        /// Deletes the local record and its related rows only when the API reports success or says
        /// the employee was not found, so "not found" counts as already deleted. On any other
        /// response the record is left as it is, and no status is written.
        /// </summary>
        private LogIntegracao FuncionarioExcluir(IntegracaoFuncionario funcionario, ClienteConfig clienteConfig)
        {
            var log = new LogIntegracao();

            try
            {
                ApiFuncionariosCadastroRequest funcionarioRequest = _funcionarioRequest.RetornarFuncionarioExcluirRequest(funcionario);
                if (funcionarioRequest == null) { throw new Exception($"Erro ao gerar request api funcionarios {funcionario.IntegracaoComandoId}"); }

                var response = _apiFuncionariosRepository.Excluir(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), funcionarioRequest) ?? string.Empty;
                var status = _retornoIntegracao.RetornaSituacao(response, funcionario.IntegracaoComandoId);

                // The match is an exact, case-sensitive substring search on the response text,
                // including the accent and the final period.
                if (status == StatusIntegracao.Sucesso || response.Contains("Funcionário não encontrado."))
                {
                    _integracaoFuncionarioRepository.Delete(funcionario.EmpresaExternoId, funcionario.Codigo);
                    // These removals share the outer transaction, so a failure in any of them
                    // undoes the earlier deletes for this employee.
                    _integracaoPrevisaoFeriasRepository.Remover(funcionario.EmpresaExternoId, funcionario.Codigo);
                    _integracaoFeriasRepository.Remover(funcionario.EmpresaExternoId, funcionario.Codigo);
                    _integracaoNotificacaoDeRescisaoRepository.Remover(funcionario.EmpresaExternoId, funcionario.Codigo);
                }

                log.Mensagem = response;
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                log.Mensagem = $"{ex.HResult}-{ex.Message}";
            }

            return log;
        }
        /// <summary>
        /// Sends a leave request for the record. The response is handled the same way as in
        /// register/update, except for the not-found case below.
        /// </summary>
        private LogIntegracao FuncionarioAfastar(IntegracaoFuncionario funcionario, ClienteConfig clienteConfig, ProempConfig proempConfig)
        {
            var response = string.Empty;
            var log = new LogIntegracao();

            try
            {
                ApiFuncionariosAfastarRequest funcionarioRequest = _funcionarioRequest.RetornarFuncionarioAfastarRequest(funcionario);
                if (funcionarioRequest == null) { throw new Exception($"Erro ao gerar request api funcionarios {funcionario.IntegracaoComandoId}"); }

                response = _apiFuncionariosRepository.AfastarRetornar(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), funcionarioRequest) ?? string.Empty;
                // When the API does not know the employee, the record is sent as a register/update
                // instead, and that method's log replaces this one. The leave itself is not sent
                // again in this run.
                if (response.Contains("Funcionário não encontrado."))
                {
                    return FuncionarioCadastrarOuAtualizar(funcionario, clienteConfig, proempConfig);
                }

                var status = _retornoIntegracao.RetornaSituacao(response, funcionario.IntegracaoComandoId);
                _integracaoFuncionarioRepository.Update(status, funcionario.FuncionarioId);

                log.Mensagem = response;
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                log.Mensagem = $"{ex.HResult}-{ex.Message}";
            }
            return log;
        }
        /// <summary>
        /// Follows the same steps as FuncionarioAfastar, using the dismissal request and the
        /// Demitir API call, with the same not-found fallback to register/update.
        /// </summary>
        private LogIntegracao FuncionarioDemitir(IntegracaoFuncionario funcionario, ClienteConfig clienteConfig, ProempConfig proempConfig)
        {
            var response = string.Empty;
            var log = new LogIntegracao();

            try
            {
                ApiFuncionariosDemitirRequest funcionarioRequest = _funcionarioRequest.RetornarFuncionarioDemitirRequest(funcionario);
                if (funcionarioRequest == null) { throw new Exception($"Erro ao gerar request api funcionarios {funcionario.IntegracaoComandoId}"); }

                response = _apiFuncionariosRepository.Demitir(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), funcionarioRequest) ?? string.Empty;
                if (response.Contains("Funcionário não encontrado."))
                {
                    // The fallback stores the register/update status on the record, so the
                    // dismissal is recorded only through whatever status that call returns.
                    return FuncionarioCadastrarOuAtualizar(funcionario, clienteConfig, proempConfig);
                }

                var status = _retornoIntegracao.RetornaSituacao(response, funcionario.IntegracaoComandoId);
                _integracaoFuncionarioRepository.Update(status, funcionario.FuncionarioId);

                log.Mensagem = response;
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                log.Mensagem = $"{ex.HResult}-{ex.Message}";
            }
            return log;
        }
        /// <summary>
        /// Sends the log through the bus rather than writing it directly. This handler sets only
        /// the command, FuncionarioId, ProempConfigId and Mensagem, so the other identifiers carry
        /// whatever the LogIntegracao already holds.
        /// </summary>
        private void Log(LogIntegracao logIntegracao)
        {
            bus.SendCommand(new IntegracaoLogCommand(
                logIntegracao.IntegracaoComandoId,
                logIntegracao.UsuarioId,
                logIntegracao.EmpresaId,
                logIntegracao.ProempConfigId,
                logIntegracao.Mensagem,
                logIntegracao.DocumentoId,
                logIntegracao.ContratoId,
                logIntegracao.FuncionarioId,
                logIntegracao.PrevisaoFeriasId,
                logIntegracao.FeriasId,
                logIntegracao.EventosId
            ));
        }
        #endregion 
    }
}
