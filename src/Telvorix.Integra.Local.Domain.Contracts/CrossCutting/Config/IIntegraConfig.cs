/*
 * Read-only configuration contract: Belvevik settings, the CouchDB server URI, an authentication
 * switch, and the token address, client secret and JWT options.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config
{
    public interface IIntegraConfig
    {
        string BelvevikDiretorio { get; }
        string BelvevikNumeroCol { get; }
        System.Uri CouchDbServer { get; }
        bool EnableAuthentication { get; }
        string AuthTokenAddress { get; }
        string ClientSecret { get; }
        JwtTokenOptions JwtTokenOptions { get; }
    }
}
