/*
 * Maps a tenant reply of crm, cnpj, sistema, versao and token, and exposes it through
 * IApiTenantResponseRepository.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    public class ApiTenantResponse : IApiTenantResponseRepository
    {
        [JsonProperty("crm")]
        public string Crm { get; set; }

        [JsonProperty("cnpj")]
        public string Cnpj  { get; set; }

        [JsonProperty("sistema")]
        public string Sistema { get; set; }

        [JsonProperty("versao")]
        public string Versao { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The key is capitalized, but Newtonsoft falls back to a case-insensitive match, so
        /// "message" also binds here.
        /// </summary>
        [JsonProperty("Message")]
        public string ErrorMessage { get; set; }
    }
}
