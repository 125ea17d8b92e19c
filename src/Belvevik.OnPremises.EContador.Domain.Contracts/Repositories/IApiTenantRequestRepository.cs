/*
 * Request shape for a tenant token: CRM, CNPJ, system, version, content type, URL and bearer
 * token.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiTenantRequestRepository
    {
		string Crm {get;set;}
        string Cnpj {get;set;}
        string Sistema {get;set;}
		string Versao {get;set;}
		string ContentType {get;set;}
		string Url {get;set;}
		string TokenBearerContas {get;set;}

    }
}
