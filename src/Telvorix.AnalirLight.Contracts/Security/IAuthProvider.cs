using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Security
{
    /// <summary>
    /// This is the authorisation provider, it takes a provider that is configured as request processing pipline, so that all the requests can be authenticated and authorised.
    /// ie. you can call method request associated call with the provider with out actually passing the auth information with every call you make.
    /// </summary>  
    public interface IAuthProvider
    {
       
        Task<string> GetAuthUriAsync();

        Task<Tuple<string, string>> IsAuthorisedUserAsync(string uri);

        Task<Tuple<string,string>> IsAuthorisedUserWithRefreshTokenAsync();

        /// <summary>
        /// Arguments come in this order: refresh token first, then access token.
        /// </summary>
        void CheckCreationUserInfo(string refreshToken, string accessToken);

        void DeleteUserInfo();
    }
}
