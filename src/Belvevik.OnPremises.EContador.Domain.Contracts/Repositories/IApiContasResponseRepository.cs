/*
 * Shape of an OAuth/OpenID token response: access, refresh and id tokens, lifetimes in seconds,
 * session and scope, and the error fields.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiContasResponseRepository
    {
		string AccessToken {get;set;}
		int ExpiresIn {get;set;}
		int RefreshExpiresIin {get;set;}
		string RefreshToken {get;set;}
		string TokenType {get;set;}
		string IdToken {get;set;}
		int NotBeforePolicy {get;set;}
		string SessionState {get;set;}
		string Scope {get;set;}
		string Error {get;set;}
		string ErrorDescription {get;set;}
    }
}
