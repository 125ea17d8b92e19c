using System;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Roots;
using Telvorix.Core.Domain.Models;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// This is a process-wide singleton exposed through Instance. All property initializers run
    /// once, when the instance is created.
    /// </summary>
    internal class AppConfig : IntegraServiceAgentConfig, IIntegraConfig
    {
        #region Default values

        /// <summary>
        /// 30000 ms is 30 seconds. This value is never read through Initialize, so it always
        /// applies.
        /// </summary>
        private const int NoActionSleepMillisecondsTimeoutDefault = 30000;
        /// <summary>
        /// Because the type is byte, the configured thread count is limited to 0–255.
        /// </summary>
        private const byte ReceiveActionPluginAgentThreadsDefault = 3;

        private const bool PullingEnabledDefault = true;
        private const bool AppDomainMonitoringEnabledDefault = false;
        private const int PluginPoolInstancesMaxDefault = 50;
        /// <summary>
        /// The defaults are min 10 and max 50. Nothing here enforces Min &lt;= Max when both come
        /// from configuration.
        /// </summary>
        private const int PluginPoolInstancesMinDefault = 10;

        #endregion

        /// <summary>
        /// String settings fall back to string.Empty, so callers must treat empty as "not
        /// configured".
        /// </summary>
        public string NumeroCol { get; } = ConfigurationManagerHelper.Initialize("NumeroCol", string.Empty);
        public string PluginDir { get; } = ConfigurationManagerHelper.Initialize("PluginDir", string.Empty);
        public string WebPostmanEndpoint { get; } = ConfigurationManagerHelper.Initialize("WebPostmanEndpoint", string.Empty);
        public string WebAdmEndpoint { get; } = ConfigurationManagerHelper.Initialize("WebAdmEndpoint", string.Empty);
        /// <summary>
        /// Unlike the other settings, this one is not passed through Initialize and cannot be
        /// changed from configuration.
        /// </summary>
        public int NoActionSleepMillisecondsTimeout { get; } = NoActionSleepMillisecondsTimeoutDefault;

        // ReSharper disable MemberCanBePrivate.Global
        // ReSharper disable UnusedAutoPropertyAccessor.Global
        public bool AllowInteractive { get; set; } = ConfigurationManagerHelper.Initialize("AllowInteractive", false);
        public byte ReceiveActionPluginAgentThreads { get; set; } = ConfigurationManagerHelper.Initialize("ReceiveActionPluginAgentThreads", ReceiveActionPluginAgentThreadsDefault);
        /// <summary>
        /// Indica se a funcionalidade de requisição de trabalho no primeiro banco CouchDb que responder com trabalho disponível deve ser ativada. True por padrão.
        /// </summary>
        public bool PullingEnabled { get; set; } = ConfigurationManagerHelper.Initialize("PullingEnabled", PullingEnabledDefault);
        /// <summary>
        /// The fallback here is the literal true rather than a named default constant.
        /// </summary>
        public bool CouchdbServiceMonitorEnabled { get; set; } = ConfigurationManagerHelper.Initialize("CouchdbServiceMonitorEnabled", true);

        #region App Settings para AppDomain.MonitoringIsEnabled = true

        /// <summary>
        /// Indica se o AppDomain deve ser monitorado. False por padrão, esta no app.config
        /// CUIDADO: quando ativo, no processo da tela antiga, o acesso lento ao caminho do plugin na unidade de rede aumenta o consumo de memoria para 2GB. Ficaram vazando os objetos ProxyMessageContainer.
        /// </summary>
        public bool AppDomainMonitoringEnabled { get; set; } = ConfigurationManagerHelper.Initialize("AppDomainMonitoringEnabled", AppDomainMonitoringEnabledDefault);
        /// <summary>
        /// Número máximo de instâncias de proxies no pool do ProxyMessageContainer.
        /// </summary>
        public int PluginPoolInstancesMax { get; set; } = ConfigurationManagerHelper.Initialize("PluginPoolInstancesMax", PluginPoolInstancesMaxDefault);
        /// <summary>
        /// Número mínimo de instâncias de proxies no pool do ProxyMessageContainer. Caso o número de proxies seja menor que o mínimo, o pool adicionará 1 proxy antes de abrí-lo para o uso. Se o pool estiver cheio com o número de instâncias máximas, a limpeza das instâncias deverá ser mais agressiva. CUIDADO: quando ativo, no processo da tela antiga, o acesso lento ao caminho do plugin na unidade de rede aumenta o consumo de memoria para 2GB. Ficaram vazando os ojetos ProxyMessageContainer.
        /// </summary>
        public int PluginPoolInstancesMin { get; set; } = ConfigurationManagerHelper.Initialize("PluginPoolInstancesMin", PluginPoolInstancesMinDefault); // Máximo de instâncias após as limpezas antes de ir para o comportamento da limpeza agressiva.
        // ReSharper restore UnusedAutoPropertyAccessor.Global
        // ReSharper restore MemberCanBePrivate.Global

        #endregion

        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// The private constructor forces every consumer to share Instance.
        /// </summary>
        private AppConfig() { }

        public CoreInjector CoreInjector { get; set; }

        /// <summary>
        /// These explicit implementations forward to the inherited members, so IIntegraConfig
        /// consumers see the same values as the base configuration class.
        /// </summary>
        string IIntegraConfig.BelvevikDiretorio => base.BelvevikDiretorio;
        string IIntegraConfig.BelvevikNumeroCol => base.BelvevikNumeroCol;
        Uri IIntegraConfig.CouchDbServer => base.CouchDbServer;
        bool IIntegraConfig.EnableAuthentication => base.EnableAuthentication;
        string IIntegraConfig.AuthTokenAddress => base.AuthTokenAddress;
        string IIntegraConfig.ClientSecret => base.ClientSecret;
        JwtTokenOptions IIntegraConfig.JwtTokenOptions => base.JwtTokenOptions;
    }
}
