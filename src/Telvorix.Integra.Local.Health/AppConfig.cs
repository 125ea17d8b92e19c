/*
 * Holds the health process's settings in one shared AppConfig.Instance. Each monitor flag, the
 * memory limit and each purge setting is initialized once, when the singleton is built, through
 * ConfigurationManagerHelper.Initialize, with its property name as key and a constant as default.
 * The agents and HealthService read these values from Instance at run time. Program stores the
 * dependency container in CoreInjector before resolving anything. The IIntegraConfig members are
 * implemented explicitly and return the base class's values.
 */
using System;
using Belvevik.Guardian.Contracts.Args;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Health
{
    public class AppConfig : IntegraServiceAgentConfig, IIntegraConfig
    {
        /// <summary>
        /// Thirty seconds; the property that exposes it is getter-only, so it cannot be changed
        /// after construction.
        /// </summary>
        private const int NoActionSleepMillisecondsTimeoutDefault = 30000;

        // Services Checks
        private const bool DefaultCouchdbServiceMonitorEnabled = true;
        private const bool DefaultApiServiceMonitorEnabled = true;
        private const bool DefaultReceiverServiceMonitorEnabled = true;
        private const bool DefaultSenderServiceMonitorEnabled = true;

        // Memory Comsuption
        private const int DefaultReceiverServiceMemoryGuardMegaBytes = 1000;

        // Purge Agent
        private const int PurgePassMinutesIntervalDefault = 10;
        /// <summary>
        /// The purge agent copies this into each PurgeVM on every pass, so a change made through
        /// the setter applies from the next purge.
        /// </summary>
        private const int PurgeMessageDataBasesToKeepCountDefault = 3;
        private const int PurgeQueuesMinimalMBSizeDefault = 100;

        public int NoActionSleepMillisecondsTimeout { get; } = NoActionSleepMillisecondsTimeoutDefault;

        /// <summary>
        /// Program reads this together with Environment.UserInteractive to choose between
        /// RunInteractive and Run.
        /// </summary>
        public bool AllowInteractive { get; set; } = ConfigurationManagerHelper.Initialize("AllowInteractive", false);

        public bool CouchdbServiceMonitorEnabled { get; set; } = ConfigurationManagerHelper.Initialize("CouchdbServiceMonitorEnabled", DefaultCouchdbServiceMonitorEnabled);
        public bool ApiServiceMonitorEnabled { get; set; } = ConfigurationManagerHelper.Initialize("ApiServiceMonitorEnabled", DefaultApiServiceMonitorEnabled);
        public bool ReceiverServiceMonitorEnabled { get; set; } = ConfigurationManagerHelper.Initialize("ReceiverServiceMonitorEnabled", DefaultReceiverServiceMonitorEnabled);
        public bool SenderServiceMonitorEnabled { get; set; } = ConfigurationManagerHelper.Initialize("SenderServiceMonitorEnabled", DefaultSenderServiceMonitorEnabled);

        public int ReceiverServiceMemoryGuardMegaBytes { get; set; } = ConfigurationManagerHelper.Initialize("ReceiverServiceMemoryGuardMegaBytes", DefaultReceiverServiceMemoryGuardMegaBytes);
        public int PurgePassMinutesInterval { get; set; } = ConfigurationManagerHelper.Initialize("PurgePassMinutesInterval", PurgePassMinutesIntervalDefault);
        public int PurgeMessageDataBasesToKeepCount { get; set; } = ConfigurationManagerHelper.Initialize("PurgeMessageDataBasesToKeepCount", PurgeMessageDataBasesToKeepCountDefault);
        public int PurgeQueuesMinimalMBSize { get; set; } = ConfigurationManagerHelper.Initialize("PurgeQueuesMinimalMBSize", PurgeQueuesMinimalMBSizeDefault);
        /// <summary>
        /// Empty by default, which fails the absolute-URI check in the log upload agent and makes
        /// it skip uploads.
        /// </summary>
        public string WebAdmEndpoint { get; } = ConfigurationManagerHelper.Initialize("WebAdmEndpoint", string.Empty);

        /// <summary>
        /// Private so that Instance is the only AppConfig.
        /// </summary>
        private AppConfig()
        {
        }

        /// <summary>
        /// Null until Program.Process assigns the container; Program resolves services through it
        /// only afterwards.
        /// </summary>
        public CoreInjector CoreInjector { get; set; }

        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// These explicit IIntegraConfig members forward to the base class's values, so code
        /// holding the interface sees the same settings as code holding AppConfig.
        /// </summary>
        string IIntegraConfig.BelvevikDiretorio => base.BelvevikDiretorio;

        string IIntegraConfig.BelvevikNumeroCol => base.BelvevikNumeroCol;

        Uri IIntegraConfig.CouchDbServer => base.CouchDbServer;

        bool IIntegraConfig.EnableAuthentication => base.EnableAuthentication;

        string IIntegraConfig.AuthTokenAddress => base.AuthTokenAddress;

        string IIntegraConfig.ClientSecret => base.ClientSecret;

        Core.Domain.Models.JwtTokenOptions IIntegraConfig.JwtTokenOptions => base.JwtTokenOptions;
    }
}
