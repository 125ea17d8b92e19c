using System;

namespace Telvorix.Core.Domain.Interfaces.Security
{
    /// <summary>
    /// Read-only view of a token as returned by IJwtTokenManager.GetTokenInfo; nothing on it can be
    /// set.
    /// </summary>
    public interface IJwtTokenInfo
    {
        #region Public Properties

        /// <summary>
        /// Jeton d'accès
        /// </summary>
        string AccessToken { get; }

        /// <summary>
        /// Date d'émission de du jeton d'accès
        /// </summary>
        DateTime IssueDateTime { get; }

        /// <summary>
        /// Temps avant expiration du jeton d'accès
        /// </summary>
        long ExpiresIn { get; }

        /// <summary>
        /// Obtient une valeur indiquant si le jeton est encore valide
        /// </summary>
        bool IsValid { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check the returned bool before using value, as with other Try methods.
        /// </summary>
        bool TryGetClaim<T>(string claim, out T value);

        #endregion
    }
}
