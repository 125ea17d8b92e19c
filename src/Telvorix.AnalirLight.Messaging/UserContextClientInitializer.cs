/*
 * Supplies the base address for user-context HTTP clients, read from ClientApp.DeclaracaoURL, the
 * same address DeclaracaoServiceClientInitializer returns.
 */
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Security;

namespace Telvorix.AnalirLight.Messaging
{
    public class UserContextClientInitializer : IHttpClientInitializer
    {
        private readonly IConfigurationLocator _configLocator;
        private bool _isMultipart;
        public UserContextClientInitializer(IConfigurationLocator configLocator)
        {
            _configLocator = configLocator;
        }


        /// <summary>
        /// Read on every access, so changes to ClientApp.DeclaracaoURL show up in clients created
        /// later.
        /// </summary>
        public string BaseAddress
        {
            get
            {
                return ClientApp.DeclaracaoURL;
            }
        }
    }
}
