/*
 * Process-wide configuration singleton. Its own settings are read when Instance is built, Startup
 * fills in the injector later, and inherited settings are re-exposed through IIntegraConfig.
 * Program, Startup, ApiService and the controllers all reach it through Instance.
 */
using System;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.API
{
    internal class AppConfig : IntegraServiceAgentConfig, IIntegraConfig
    {
        private const int NoActionSleepMillisecondsTimeoutDefault = 30000;

        private AppConfig()
        {
        }

        public string BaseAddress { get; } = ConfigurationManagerHelper.Initialize<string>("BaseAddress", string.Empty);
        public string WebAdmEndpoint { get; } = ConfigurationManagerHelper.Initialize<string>("WebAdmEndpoint", string.Empty);
        /// <summary>
        /// Fixed at 30000 ms (30 s); unlike the properties around it, this value is not read from
        /// configuration.
        /// </summary>
        public int NoActionSleepMillisecondsTimeout { get; } = NoActionSleepMillisecondsTimeoutDefault;
        public bool AllowInteractive { get; set; } = ConfigurationManagerHelper.Initialize<bool>("AllowInteractive", false);

        /// <summary>
        /// Null until Startup.Configuration assigns it; ApiService's constructor depends on that
        /// having already happened.
        /// </summary>
        public CoreInjector CoreInjector { get; set; }
        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// These explicit implementations forward inherited members, so code holding only
        /// IIntegraConfig sees the same values.
        /// </summary>
        string IIntegraConfig.BelvevikDiretorio => BelvevikDiretorio;
        string IIntegraConfig.BelvevikNumeroCol => BelvevikNumeroCol;
        Uri IIntegraConfig.CouchDbServer => CouchDbServer;
        bool IIntegraConfig.EnableAuthentication => EnableAuthentication;
        string IIntegraConfig.AuthTokenAddress => AuthTokenAddress;
        string IIntegraConfig.ClientSecret => ClientSecret;
        Core.Domain.Models.JwtTokenOptions IIntegraConfig.JwtTokenOptions => JwtTokenOptions;
    }
}
