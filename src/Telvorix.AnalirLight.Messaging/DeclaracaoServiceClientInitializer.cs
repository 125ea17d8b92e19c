/*
 * Supplies the base address for HTTP clients built through IHttpClientInitializer, taken from
 * ClientApp.DeclaracaoURL.
 */
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Security;

namespace Telvorix.AnalirLight.Messaging
{
    public class DeclaracaoServiceClientInitializer : IHttpClientInitializer
    {
        private readonly IConfigurationLocator _configLocator;

        public DeclaracaoServiceClientInitializer(IConfigurationLocator configLocator)
        {
            _configLocator = configLocator;
        }

        /// <summary>
        /// Read on each access, so the address follows the current value of
        /// ClientApp.DeclaracaoURL.
        /// </summary>
        public string BaseAddress { get { return ClientApp.DeclaracaoURL; } }
    }
}
