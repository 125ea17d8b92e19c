/*
 * Shape of an OAuth token request: client id and secret, grant type, scope, content type and URL.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiContasRequestRepository
    {
		string ClientId {get;set;}
		string GrantType {get;set;}
		string Scope {get;set;}
		string ClientSecret {get;set;}
		string ContentType {get;set;}
		string Url {get;set;}
    }
}
