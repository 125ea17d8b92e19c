/*
 * Sends vacation forecasts to the external API, one record at a time. Handle loads the first
 * client and first ProempConfig, then IntegrarPrevisaoFerias walks every record returned by
 * GetIntegracoes: when any of the acquisition start, end or due date is missing it asks
 * IPosicaoFeriasService to compute them, builds an ApiPrevisaoFeriasRequest, calls the API, and
 * stores the resulting status on the record together with a log entry inside one unit-of-work
 * transaction. Log entries travel as IntegracaoLogCommand over the bus. A failure on one record is
 * rolled back and logged, and the loop moves on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Contracts.Services;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Commands;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Handlers
{
    public class IntegracaoPrevisaoFeriasHandler : CommandHandler<IntegracaoPrevisaoFeriasCommand>
    {
        private readonly ILogging _logging;
        private readonly IApiPrevisaoFeriasRepository _apiPrevisaoFeriasRepository;
        private readonly IIntegracaoPrevisaoFeriasRepository _integracaoPrevisaoFeriasRepository;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRetornoIntegracao _retornoIntegracao;
        private readonly IPosicaoFeriasService _posicaoFeriasService;

        public IntegracaoPrevisaoFeriasHandler(
            IBusHandler bus,
            ILogging logging,
            IApiPrevisaoFeriasRepository apiPrevisaoFeriasRepository,
            IIntegracaoPrevisaoFeriasRepository integracaoPrevisaoFeriasRepository,
            IProempConfigRepository proempConfigRepository,
            IClientConfigRepository clientConfigRepository,
            IUnitOfWork unitOfWork,
            IRetornoIntegracao retornoIntegracao,
            IPosicaoFeriasService provisaoFeriasService)
            : base(bus)
        {
            _logging = logging;
            _apiPrevisaoFeriasRepository = apiPrevisaoFeriasRepository;
            _integracaoPrevisaoFeriasRepository = integracaoPrevisaoFeriasRepository;
            _proempConfigRepository = proempConfigRepository;
            _clientConfigRepository = clientConfigRepository;
            _unitOfWork = unitOfWork;
            _retornoIntegracao = retornoIntegracao;
            _posicaoFeriasService = provisaoFeriasService;
        }

        public override Task Handle(IntegracaoPrevisaoFeriasCommand message)
        {
            try
            {
                // A null command is thrown into the outer catch, which tracks it and completes
                // with false.
                if (message == null) throw new ArgumentException(GetType().Name + " is required.");

                var clients = _clientConfigRepository.GetClienteConfig().ToList();

                // No client or no config means nothing to send, and the run still reports true.
                if (!clients.Any())
                    return Task.FromResult(true);

                var proempsConfigs = _proempConfigRepository.GetProempConfig().ToList();

                if (!proempsConfigs.Any())
                    return Task.FromResult(true);


                _logging.Debug(GetType().Name, "Iniciando integração de previsão de férias.");

                // Only the first client and first config are used; the client supplies the CRM
                // code and CNPJ for the API call, the config supplies the ids for the date
                // calculation and the log.
                IntegrarPrevisaoFerias(
                    clients.FirstOrDefault(),
                    proempsConfigs.FirstOrDefault());

                _logging.Debug(GetType().Name, "Integração de previsão de férias finalizada com sucesso.");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-record loop, such as reading configs or
                // records, since each record's errors are caught inside IntegrarPrevisaoFerias.
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        private void IntegrarPrevisaoFerias(
            ClienteConfig clienteConfig,
            ProempConfig proemp)
        {
            var integracoes = _integracaoPrevisaoFeriasRepository.GetIntegracoes();

            foreach (var item in integracoes)
            {

                try
                {
                    _logging.Success(GetType().Name, "Integrando Posição Férias Funcionário: " +
                                                      item.EmpresaExternoId + "-" + item.FuncionarioExternoId + " ...");

                    // Defaults used when the dates cannot be obtained; a completed API call
                    // replaces both.
                    var statusIntegracao = StatusIntegracao.Erro;
                    var mensagemIntegracao = "Não Existe Período de Ferias para Integrar ou já foi integrado.";

                    //****************************************************************************
                    // Calcula o período aquisitivo e vencimento
                    //****************************************************************************
                    var (ok, entity) = (true, item);

                    // Stored dates are used as they are, and the service runs only when at least
                    // one of the three is null. For example, with both acquisition dates set but
                    // no due date, the service is called and its returned entity replaces the
                    // item.
                    if (!(item.AquisitivoDe.HasValue && item.AquisitivoAte.HasValue && item.Vencimento.HasValue))
                        (ok, entity) = _posicaoFeriasService.ProcessarIntegracaoPrevisaoFerias(proemp, item);

                    // Without dates the record is marked as error with the default message and
                    // skipped, so no request is sent.
                    if (!ok)
                    {
                        _unitOfWork.BeginTransaction();
                        _integracaoPrevisaoFeriasRepository.Atualizar(
                            statusIntegracao,
                            ComandoIntegracao.Automacao,
                            entity);

                        AddLogIntegracao(item.Id, proemp.ProempConfigId, mensagemIntegracao);
                        _unitOfWork.Commit();
                        continue;
                    }
                    //****************************************************************************

                    //****************************************************************************
                    // Atualizar previsão na API
                    //****************************************************************************
                    var request = PrepararPrevisaoFeriasRequest(entity);

                    // The raw API result goes to IRetornoIntegracao, which turns it into a status
                    // and a message for the send-forecast command.
                    var result = _apiPrevisaoFeriasRepository.SalvarOuAtualizarProvisaoDeFerias(
                        clienteConfig.CodigoCrm.ToString(), 
                        clienteConfig.Cnpj.ToString(),
                        request);

                    statusIntegracao = _retornoIntegracao.RetornaSituacao(result, ComandoIntegracao.EnvioPrevisao);
                    mensagemIntegracao = _retornoIntegracao.RetornaApi(result, ComandoIntegracao.EnvioPrevisao);
                    //****************************************************************************

                    //****************************************************************************
                    // Salva o Resultado
                    //****************************************************************************
                    _unitOfWork.BeginTransaction();
                    // Status update and log command are issued inside the same transaction; the
                    // record is stored with the Automacao command even though the status came from
                    // EnvioPrevisao.
                    _integracaoPrevisaoFeriasRepository.Atualizar(
                        statusIntegracao, 
                        ComandoIntegracao.Automacao, 
                        entity);

                    AddLogIntegracao(item.Id, proemp.ProempConfigId, mensagemIntegracao);
                    _unitOfWork.Commit();
                    //****************************************************************************
                }
                catch (Exception exception)
                {
                    // Rolling back first discards whatever this record's transaction had written;
                    // a fresh transaction then holds only the error log, so the failure is
                    // recorded even when the update was lost. If this recovery itself throws, the
                    // exception leaves the loop and reaches Handle's catch.
                    _unitOfWork.RollBack();

                    _unitOfWork.BeginTransaction();
                    AddLogIntegracao(item.Id, proemp.ProempConfigId, exception.Message);

                    _unitOfWork.Commit();

                    _logging.TrackException(GetType().Name, exception);
                }
            }
        }

        #region Metodos Privados
        /// <summary>
        /// Builds a LogIntegracao with the given id as PrevisaoFeriasId, the config id and the
        /// message, then copies its fields into an IntegracaoLogCommand sent over the bus; fields
        /// not set here are passed as the entity leaves them. DataHora is set but is not a
        /// constructor argument, so it does not reach the command.
        /// </summary>
        private void AddLogIntegracao(int feriasId, int idProemp, string mensagem)
        {
            LogIntegracao item = new LogIntegracao
            {
                DataHora = DateTime.Now,
                PrevisaoFeriasId = feriasId,
                ProempConfigId = idProemp,
                Mensagem = mensagem
            };

            bus.SendCommand(
                new IntegracaoLogCommand(
                    item.IntegracaoComandoId,
                    item.UsuarioId,
                    item.EmpresaId,
                    item.ProempConfigId,
                    item.Mensagem,
                    item.DocumentoId,
                    item.ContratoId,
                    item.FuncionarioId,
                    item.PrevisaoFeriasId,
                    item.FeriasId,
                    item.EventosId));
        }
        /// <summary>
        /// Maps the record to the API request. Each date is written as its clock time with seven
        /// fraction digits followed by the fixed text -03:00, whatever the DateTime kind. A missing
        /// acquisition or due date becomes null, while a missing ConcederAte becomes an empty
        /// string.
        /// </summary>
        private ApiPrevisaoFeriasRequest PrepararPrevisaoFeriasRequest(Contracts.Entities.PrevisoesFerias.IntegracaoPrevisaoFerias entity)
        {
            var request = new ApiPrevisaoFeriasRequest
            {
                EmpresaExternoId = entity.EmpresaExternoId,
                FuncionarioExternoId = entity.FuncionarioExternoId,
                Aquisitivo = new ApiPrevisaoFeriasAquisitivo
                {
                    De = entity.AquisitivoDe?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
                    Ate = entity.AquisitivoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
                },
                Vencimento = entity.Vencimento?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
                ConcederAte = entity.ConcederAte.HasValue ?
                    entity.ConcederAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'") : string.Empty
            };
            return request;
        }
        #endregion
    }
}
