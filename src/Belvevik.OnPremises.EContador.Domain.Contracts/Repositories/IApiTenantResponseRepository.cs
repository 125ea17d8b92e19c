/*
 * Tenant response shape: the echoed CRM, CNPJ, system and version, plus a token or error message.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiTenantResponseRepository
    {
		string Crm { get;set;}
		string Cnpj { get;set;}
		string Sistema { get;set;}
		string Versao { get;set;}
		string Token { get;set;}
        string ErrorMessage { get;set;}
    }
}
