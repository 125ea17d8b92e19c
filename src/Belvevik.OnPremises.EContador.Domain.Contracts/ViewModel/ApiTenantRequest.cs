/*
 * Carries the parameters for a tenant request, each set once through the constructor and exposed
 * through IApiTenantRequestRepository.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    public class ApiTenantRequest : IApiTenantRequestRepository
    {
        /// <summary>
        /// Copies each argument to the property of the same name with no validation, so null or
        /// empty values are stored as given.
        /// </summary>
        public ApiTenantRequest(string crm, string cnpj, string sistema, string versao, string contentType, string url, string tokenBearerContas)
        {
            Crm = crm;
            Cnpj = cnpj;
            Sistema = sistema;
            Versao = versao;
            ContentType = contentType;
            Url = url;
            TokenBearerContas = tokenBearerContas;
        }

        public string Crm { get; set; }

        public string Cnpj { get; set; }

        public string Sistema { get; set; }

        public string Versao { get; set; }

        public string ContentType { get; set; }

        public string Url { get; set; }

        public string TokenBearerContas { get; set; }
    }
}
