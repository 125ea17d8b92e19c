/*
 * Periodically retries declarations whose last sync failed, for the user currently stored locally.
 * No timer exists until a NotifyUserContextRefreshEvent arrives on the event bus. On each tick the
 * service loads the first stored UserContext and selects sync-history entries that have the retry
 * status, fewer attempts than MaxRetryCount, and were created or updated by that login. It hands
 * each one to the declaration app service as a DeclaracaoCommand carrying the next retry number.
 * The retry limit and interval are read from configuration in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Resources;

namespace Telvorix.AnalirLight.Domain.AppServices
{
    public class FileResyncSchedulerService : ISchedulerService
    {
        private readonly IDeclaracaoArquivoCacheRepository _declaracaoCacheRepository;
        private readonly IDeclaracaoArquivoSincronizarRepository _declaracaoHistoryRepository;
        private readonly IEventBus _eventBus;
        private IAppService<DeclaracaoCommand> _declaracaoService;
        private readonly IRepository _repository;
        private System.Timers.Timer timer;

        public FileResyncSchedulerService(IDeclaracaoArquivoCacheRepository declaracaoCacheRepository, IRepository repository,
                                          IDeclaracaoArquivoSincronizarRepository declaracaoHistoryRepository, IEventBus eventBus)
        {
            _eventBus = eventBus;
            _declaracaoCacheRepository = declaracaoCacheRepository;
            _declaracaoHistoryRepository = declaracaoHistoryRepository;
            _repository = repository;
            // The declaration service comes from the dependency container, not from the
            // constructor parameters.
            _declaracaoService = TelvorixDepedencyContainer.Get<IAppService<DeclaracaoCommand>>();
            var _config = TelvorixDepedencyContainer.Get<IConfigurationLocator>();
            MaxRetryCount = Convert.ToInt32(_config.GetConfigValue("Telvorix.MaxRetryCount"));
            // Interval between ticks, in seconds. A null setting converts to 0.
            RetryIntervalInSeconds = Convert.ToInt32(_config.GetConfigValue("Telvorix.RetryIntervalInSeconds"));
            // Timers are started only from this subscription.
            _eventBus.Subscribe<NotifyUserContextRefreshEvent>(StartTimer);
        }

        private void StartTimer(NotifyUserContextRefreshEvent obj)
        {
            timer = new System.Timers.Timer();
            // Interval is in milliseconds: a setting of 30 gives 30000. AutoReset keeps its
            // default of true, so the timer keeps firing until stopped.
            timer.Interval = 1000 * RetryIntervalInSeconds;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        private UserContext userContext = new UserContext();
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Must be assigned before FindAllDeclaracoesToResync, because the filter compares
            // against this login. With no stored context the tick does nothing.
            userContext = _repository.Get<UserContext>().FirstOrDefault();
            if(userContext != null)
            {
                List<DeclaracaoArquivoSincronizarDetail> list = FindAllDeclaracoesToResync();
                ResyncAllFailedDeclaracao(list);
            }
        }

        private void ResyncAllFailedDeclaracao(List<DeclaracaoArquivoSincronizarDetail> declaracaoHistories)
        {
            //Resync the failed declaaration
            foreach(var declaracaoHistory in declaracaoHistories)
            {
                // Finds the cached record for the same exercise year and CPF to get the id the
                // command needs.
                var declaracaoCache = _declaracaoCacheRepository.Get(declaracaoHistory.AnoExercicio, declaracaoHistory.Cpf, null);
                _declaracaoService.ExecuteAsync(new DeclaracaoCommand()
                {
                    Id = declaracaoCache.Id,
                    ReSyncCount = declaracaoHistory.retryCount + 1
                });
            }
        }

        private List<DeclaracaoArquivoSincronizarDetail> FindAllDeclaracoesToResync()
        {
            return _declaracaoHistoryRepository.GetAll()
                            .Where(x => ApenasDeclaracoesComErroPorUsuarioEMaximoTentativa(x))
                                .ToList();
        }

        private bool ApenasDeclaracoesComErroPorUsuarioEMaximoTentativa(DeclaracaoArquivoSincronizarDetail declaracao)
        {
            // All three conditions must hold. With MaxRetryCount 3, an entry at retryCount 2 still
            // qualifies while one at 3 is skipped. The login may match either the creator or the
            // last updater.
            return (string.Equals(declaracao.Status, MessageResources.msgSyncFailRetry)
                                    && declaracao.retryCount < MaxRetryCount
                                    && (string.Equals(declaracao.CriacaoPor, userContext.Login)
                                        || string.Equals(declaracao.AtualizadoPor, userContext.Login))
                    );
        }

        public int MaxRetryCount { get; set; }

        public int RetryIntervalInSeconds { get; }
    }
}
