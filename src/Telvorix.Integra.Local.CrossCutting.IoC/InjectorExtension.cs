/*
 * Fills a CoreInjector with interface-to-implementation registrations through chained extension
 * methods, each returning the same injector so calls can be chained. AddApplicationService
 * registers application services and an AutoMapper mapper built from two profiles. AddCrossCutting
 * registers the logger and the JWT token manager. AddRepository registers the CouchDB context, the
 * repositories and a PluginPoolConfig factory. Repository settings either go straight to
 * AddRepository, or go to AddCrossCutting(config, ...), which stores them per injector. In that
 * second case the parameterless AddRepository picks them up, so it must come after
 * AddCrossCutting(config) on the same instance.
 */
using AutoMapper;
using Telvorix.Core.Data.Compression;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Core.Data.CouchDB;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.Security.Jwt;
using Telvorix.Core.Infra.Http;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Integra.Local.Application.AppServices.Health;
using Telvorix.Integra.Local.Application.AppServices.Infra;
using Telvorix.Integra.Local.Application.AppServices.Login;
using Telvorix.Integra.Local.Application.AppServices.Message;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Login;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Application.Mapper;
using Telvorix.Integra.Local.Application;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Infra;
using Telvorix.Integra.Local.Infra.Data.Infra;
using Telvorix.Integra.Local.Infra.Data.Message;
using Telvorix.Integra.Local.Infra.Interfaces;
using System;
using System.Runtime.CompilerServices;

namespace Telvorix.Integra.Local.CrossCutting.IoC
{
    public static class InjectorExtension
    {
        /// <summary>
        /// Insere provedoras de serviços na aplicação
        /// </summary>
        public static CoreInjector AddApplicationService(
            this CoreInjector coreInjector)
        {
            // The null check runs before any registration, so a null injector fails with nothing
            // partly registered.
            if (coreInjector == null)
                throw new ArgumentNullException("coreInjector");

            // Application services are registered by type pair; the container builds the
            // implementations, so their constructor dependencies must also be registered, partly
            // by AddRepository and AddCrossCutting.
            coreInjector.Register<IDatabasesPurgeAppService, DatabasesPurgeAppService>();

            coreInjector.Register<IDatabaseEventListernerAppService, DatabaseEventListenerAppService>();
            coreInjector.Register<IMemoryConsumptionEventListenerAppService, MemoryConsumptionEventListenerAppService>();
            coreInjector.Register<IMessageProcessingEventListenerAppService, MessageProcessingEventListenerAppService>();
            coreInjector.Register<IMessageReceivedEventListenerAppService, MessageReceivedEventListenerAppService>();
            coreInjector.Register<IMessageSendEventListenerAppService, MessageSendEventListenerAppService>();

            coreInjector.Register<ICouchdbServiceCheckAppService, CouchdbServiceCheckAppService>();
            coreInjector.Register<IIntegraServicesCheckAppService, IntegraServicesCheckAppService>();

            coreInjector.Register<IMessagePullingAppService, MessagePullingAppService>();
            coreInjector.Register<IMessagePluginDequeueAppService, MessagePluginDequeueAppService>();
            coreInjector.Register<IMessageQueryGroupFilterAppService, MessageQueryGroupFilterAppService>();
            coreInjector.Register<IMessageQueryListFilterAppService, MessageQueryListFilterAppService>();
            coreInjector.Register<IMessageQueryListByIdAppService, MessageQueryListByIdAppService>();
            coreInjector.Register<IMessageRetryAppService, MessageRetryAppService>();
            coreInjector.Register<IMessagePluginMemoryPoolsCleanerAppService, MessagePluginMemoryPoolsCleanerAppService>();
            coreInjector.Register<IMessageAddForSendingAppService, MessageAddForSendingAppService>();
            coreInjector.Register<IMessageSendDequeueAppService, MessageSendDequeueAppService>();

            coreInjector.Register<ILoginAppService, LoginAppService>();
            coreInjector.Register<ISymmetricCrypt, SymmetricCrypt>();
            coreInjector.Register<IAppHttpClient, AppHttpClient>();
            coreInjector.Register<IGZipCompression, GZipCompression>();
            coreInjector.Register<IIntegraQueueLoadBalance, IntegraQueueLoadBalance>();
            coreInjector.Register<IPerformanceCounterAppService, PerformanceCounterAppService>();
            coreInjector.Register<IMessageStuckRecoveryAppService, MessageStuckRecoveryAppService>();
            coreInjector.Register<IIntegraLogFileService, IntegraLogFileService>();

            #region Auto Mapper configuration

            // One MapperConfiguration is built per call, holding both the domain-to-view-model and
            // view-model-to-domain profiles.
            var mappingConfig = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new DomainToViewModelMappingProfile());
                cfg.AddProfile(new ViewModelToDomainMappingProfile());
            });

            // The factory calls CreateMapper each time it runs, so every mapper it produces shares
            // the one configuration built above.
            coreInjector.Register<IMapper>(() => mappingConfig.CreateMapper());

            #endregion Auto Mapper configuration

            return coreInjector;
        }

        /// <summary>
        /// The settings are not read here but only inside the factories below, so a bad config
        /// surfaces when those factories are invoked rather than at registration.
        /// </summary>
        public static CoreInjector AddRepository(
            this CoreInjector coreInjector,
            IIntegraConfig config,
            Func<PluginPoolConfig> pluginPoolConfigCreator)
        {
            if (coreInjector == null)
                throw new ArgumentNullException("coreInjector");

            coreInjector.Register<ICouchDBContext>(() =>
            {
                // Only the server and the authentication flag are copied from the config; both are
                // read at each factory call.
                var configObject = new CouchDBContextConfig()
                {
                    Servidor = config.CouchDbServer,
                    EnableAuthentication = config.EnableAuthentication
                };

                // The credential is read only when authentication is on; otherwise
                // Base64EncodedAuthenticationString is left as the initializer set it.
                if (configObject.EnableAuthentication)
                {
                    string subKey = @"SOFTWARE\Belvevik\CouchDB";
                    string valueKey = "credencial";

                    // The stored value is read through RegistryStorage.Ler with the subkey and
                    // value name above and assigned as the Base64-encoded authentication string.
                    configObject.Base64EncodedAuthenticationString =
                        new Belvevik.Integra.Local.Tools.RegistryStorage().Ler(subKey, valueKey);
                }

                return new CouchDBContext(configObject);
            }
            );
            // The multi-database helper is registered next to the context factory that it may
            // depend on.
            coreInjector.Register<ICoucbDBContextMultiDatabaseHelper, CouchDBContextMultiDatabaseHelper>();

            coreInjector.Register<IIntegraQueueRepository, Infra.Data.Infra.IntegraQueueRepository>();
            coreInjector.Register<IMessageRepository, MessageRepository>();
            coreInjector.Register<IMessagePluginAppDomainRepository, MessagePluginAppDomainRepository>();
            coreInjector.Register<IMessagePluginPoolRepository, MessagePluginPoolRepository>();
            coreInjector.Register<IMessageSendRepository, MessageSendRepository>();
            coreInjector.Register<IIntegraCacheRepository, IntegraCacheRepository>();
            coreInjector.Register<ILoginRepository, LoginRepository>();
            coreInjector.Register<IMachineInfoRepository, MachineInfoRepository>();
            coreInjector.Register<IDateTimeRepository, DateTimeRepository>();
            coreInjector.Register<IIntegraLogRepository, IntegraLogRepository>();
            coreInjector.Register<IReceiverProcessingRepository, ReceiverProcessingRepository>();
            coreInjector.Register<IResourceMonitoringRepository, ResourceMonitoringRepository>();
            coreInjector.Register<IMessageTempRepository, MessageTempRepository>();
            // With no creator given, each factory call returns a default PluginPoolConfig; with
            // one, the creator is invoked on every factory call, so it decides whether instances
            // are shared.
            coreInjector.Register<PluginPoolConfig>(() =>
            {
                return (pluginPoolConfigCreator == null) ? new PluginPoolConfig() : pluginPoolConfigCreator();
            }
            );
            coreInjector.Register<ISasTokenRepository, SasTokenRepository>();
            coreInjector.Register<IIntegraLogFileRepository, IntegraLogFileRepository>();
            coreInjector.Register<IIntegraQueueConfigRepository, IntegraQueueConfigRepository>();

            return coreInjector;
        }

        /// <summary>
        /// Insere repositórios na aplicação
        /// </summary>
        public static CoreInjector AddRepository(
            this CoreInjector coreInjector,
            IIntegraConfig config)
        {
            // Passes null as the creator, which leads to the default PluginPoolConfig path in the
            // factory.
            return AddRepository(coreInjector, config, null);
        }

        /// <summary>
        /// Insere provedoras de serviços de funcionalidades suplementares na aplicação
        /// </summary>
        public static CoreInjector AddCrossCutting(
            this CoreInjector coreInjector)
        {
            // Same null guard as the other entry points, checked before registering anything.
            if (coreInjector == null)
                throw new ArgumentNullException("coreInjector");

            //Essa abstração é o único tipo de log que queremos aqui
            coreInjector.Register<IIntegraLogger>(() => IntegraLogger.Instance);
            // JwtTokenManager is registered by type, unlike the logger, which is a factory over a
            // single existing instance.
            coreInjector.Register<IJwtTokenManager, JwtTokenManager>();

            return coreInjector;
        }

        /// <summary>
        /// Settings are keyed by injector instance. ConditionalWeakTable holds its keys weakly, so
        /// an injector that is no longer referenced elsewhere is not kept alive by this table, and
        /// its entry goes away with it.
        /// </summary>
        private static readonly ConditionalWeakTable<CoreInjector, Tuple<IIntegraConfig, Func<PluginPoolConfig>>> _repositoryConfigs =
            new ConditionalWeakTable<CoreInjector, Tuple<IIntegraConfig, Func<PluginPoolConfig>>>();

        /// <summary>
        /// Insere provedoras de serviços de funcionalidades suplementares e guarda a configuração usada por AddRepository()
        /// </summary>
        public static CoreInjector AddCrossCutting(
            this CoreInjector coreInjector,
            IIntegraConfig config,
            Func<PluginPoolConfig> pluginPoolConfigCreator = null)
        {
            // The registrations happen before the settings are stored, so a failure in Add below
            // leaves the cross-cutting services already registered.
            AddCrossCutting(coreInjector);
            // ConditionalWeakTable.Add throws ArgumentException if the key is already present, so
            // calling this overload twice on one injector fails on the second call. A null creator
            // is stored as is and later falls back to the default PluginPoolConfig.
            _repositoryConfigs.Add(coreInjector, Tuple.Create(config, pluginPoolConfigCreator));

            return coreInjector;
        }

        /// <summary>
        /// Insere repositórios na aplicação com a configuração dada em AddCrossCutting(config[, pluginPoolConfigCreator])
        /// </summary>
        public static CoreInjector AddRepository(
            this CoreInjector coreInjector)
        {
            // A null injector and an injector never passed to AddCrossCutting(config) both give
            // InvalidOperationException here, not ArgumentNullException. For example, calling
            // AddCrossCutting() without config and then AddRepository() leaves no entry in the
            // table, so this throws.
            if (coreInjector == null || !_repositoryConfigs.TryGetValue(coreInjector, out var configs))
                throw new InvalidOperationException("AddCrossCutting(config) deve ser chamado antes de AddRepository().");

            // Item1 is the config and Item2 the creator, in the order Tuple.Create received them
            // in AddCrossCutting.
            return AddRepository(coreInjector, configs.Item1, configs.Item2);
        }
    }
}
