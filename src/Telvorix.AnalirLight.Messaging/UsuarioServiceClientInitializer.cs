/*
 * Supplies the base address for HTTP clients calling the user data service, read from
 * ClientApp.DadosUsuarioUrl.
 */
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Security;

namespace Telvorix.AnalirLight.Messaging
{
    public class UsuarioServiceClientInitializer : IHttpClientInitializer
    {
        private readonly IConfigurationLocator _configLocator;
        public UsuarioServiceClientInitializer(IConfigurationLocator configLocator)
        {
            _configLocator = configLocator;
        }


        /// <summary>
        /// Read on every access, so each new HttpClient uses the current value of
        /// ClientApp.DadosUsuarioUrl.
        /// </summary>
        public string BaseAddress
        {
            get
            {
                return ClientApp.DadosUsuarioUrl;
            }
        }
    }
}
