/*
 * Supplies the two credentials every eContador call needs: an accounts access token cached in this
 * instance with its expiry, and a tenant token requested anew on each call. Callers pass API
 * messages back through Clear. Clear drops the cached accounts token when the message contains the
 * invalid-tenant resource text, so the next GetToken requests a new one.
 */
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi
{
    public class TokenService : ITokenService
    {
        private readonly IApiContasRepository _apiContasRepository;
        private readonly IApiTenantRepository _apiTenantRepository;

        private readonly string _apiContas;
        private readonly string _contasTokenClientId;
        private readonly string _contasSecretId;
        /// <summary>
        /// Updated by ref inside RetornaTokenContasKeycloak. It starts at DateTime.MinValue and the
        /// token starts null, so the first GetToken always requests a token.
        /// </summary>
        private DateTime _tempoExpira;
        private string _tokenContas;

        private readonly string _apiTenant;

        public TokenService(IApiContasRepository apiContasRepository, 
                            IApiTenantRepository apiTenantRepository,
                            IConfigBuilder configBuilder)
        {
            _apiContasRepository = apiContasRepository;
            _apiTenantRepository = apiTenantRepository;
            _apiContas = configBuilder.GetByName("UrlApiContas");
            _contasTokenClientId = configBuilder.GetConfigCriptografado("ContasTokenClientId");
            _contasSecretId = configBuilder.GetConfigCriptografado("ContasTokenClientSecret");
            _apiTenant = configBuilder.GetByName("UrlApiEContador") + configBuilder.GetByName("EndPointApiTenant");
        }

        public (string tokenContas, string tokenTennatCliente) GetToken(string codigoCrm, string cnpj)
        {

            // Must run before ReturnTenant, which needs the refreshed accounts token.
            _apiContasRepository.RetornaTokenContasKeycloak(_apiContas,
                _contasTokenClientId, _contasSecretId, ref _tempoExpira, ref _tokenContas);

            var tokenTenant = _apiTenantRepository.ReturnTenant(_apiTenant, codigoCrm, 
                cnpj, _tokenContas);

            return (_tokenContas, tokenTenant);
        }

        public void Clear(string message)
        {
            // Null or blank messages, such as those passed after an exception, leave the cache
            // untouched.
            if (string.IsNullOrWhiteSpace(message)) return;

            if (message.Contains(Resource.ResourceEContadorApi.MessageInvalidTenantToken))
            {
                _tokenContas = string.Empty;
            }
        }
    }
}
