/*
 * Holds the sender's settings as one shared instance: endpoint and batch values are read once from
 * configuration by ConfigurationManagerHelper.Initialize, which falls back to the given default.
 * The idle wait is fixed at 30 seconds. Several base settings are re-exposed through
 * IIntegraConfig. Program fills CoreInjector at startup, and SenderAgent reads the rest.
 */
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Integra.Local.Infra;
using System;
using System.Runtime.Serialization.Formatters;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;

namespace TelvoRix.Integra.Local.Sender
{
    class AppConfig : IntegraServiceAgentConfig, IIntegraConfig
    {
        private const int NoActionSleepMillisecondsTimeoutDefault = 30_000;
        private const int WebSenderUploadBatchMaxBytesDefault = 1_048_576;
        private const int WebSenderUploadBatchMaxItemsDefault = 100;
        /// <summary>
        /// An empty default stands for "not set". SenderAgent treats any value that does not parse
        /// as an absolute Uri as a configuration error.
        /// </summary>
        public string WebSenderEndpoint { get; } = ConfigurationManagerHelper.Initialize("WebSenderEndpoint", string.Empty);
        public int WebSenderUploadBatchMaxBytes { get; set; } = ConfigurationManagerHelper.Initialize(nameof(WebSenderUploadBatchMaxBytes), WebSenderUploadBatchMaxBytesDefault);
        public int WebSenderUploadBatchMaxItems { get; set; } = ConfigurationManagerHelper.Initialize(nameof(WebSenderUploadBatchMaxItems), WebSenderUploadBatchMaxItemsDefault);
        public string WebAdmEndpoint { get; } = ConfigurationManagerHelper.Initialize("WebAdmEndpoint", string.Empty);
        /// <summary>
        /// Unlike the other settings, this one is not read from configuration and always equals the
        /// 30_000 ms default.
        /// </summary>
        public int NoActionSleepMillisecondsTimeout { get; } = NoActionSleepMillisecondsTimeoutDefault;

        public bool AllowInteractive { get; set; } = ConfigurationManagerHelper.Initialize(nameof(AllowInteractive), false);

        /// <summary>
        /// The private constructor makes Instance the only way to reach the settings.
        /// </summary>
        private AppConfig()
        {
        }
        public CoreInjector CoreInjector { get; set; }
        /// <summary>
        /// `new` hides the base class Instance, so code typed as AppConfig gets this subclass
        /// singleton.
        /// </summary>
        public new static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// Explicit implementations forward to base members, so these values are reachable through
        /// IIntegraConfig without changing the base members.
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
