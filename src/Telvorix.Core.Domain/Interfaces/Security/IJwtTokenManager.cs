using System.Net;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Domain.Interfaces.Security
{
    /// <summary>
    /// State is kept per user given by JwtTokenOptions: CleanCache() empties it all, while
    /// CleanCache(options) and GetLastStatusCode(options) touch only that user. GetToken gives the
    /// access token alone.
    /// </summary>
    public interface IJwtTokenManager
    {
        #region Public Methods

        /// <summary>
        /// Obtient les informations du jeton d'accès
        /// </summary>
        Task<IJwtTokenInfo> GetTokenInfo(JwtTokenOptions options);

        /// <summary>
        /// Obtient le jeton d'accès seul
        /// </summary>
        /// <param name="options">Options</param>
        Task<string> GetToken(JwtTokenOptions options);

        /// <summary>
        /// Efface le cache
        /// </summary>
        void CleanCache();

        /// <summary>
        /// Efface le cache pour l'utilisateur indiqué dans les options.
        /// </summary>
        /// <param name="options">Utilisateur dont les données seront effacées</param>
        void CleanCache(JwtTokenOptions options);

        /// <summary>
        /// Obtient le code HTTP de la dernière requête effectuée pour cet utilisateur.
        /// </summary>
        /// <param name="options">Utilisateur</param>
        HttpStatusCode GetLastStatusCode(JwtTokenOptions options);

        #endregion
    }
}
