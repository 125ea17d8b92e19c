namespace Telvorix.Core.Domain.Models
{
    /// <summary>
    /// Det parameters passed to AccessTokenProvider
    /// </summary>
    public enum JwtTokenGrantType
    {
        /// <summary>
        /// The client credentials
        /// </summary>
        ClientCredentials,

        /// <summary>
        /// The resource owner password credentials
        /// </summary>
        Hybrid,

        /// <summary>
        /// The authorization code flow (the hybrid flow of the identity server)
        /// </summary>
        AuthorizationCode = Hybrid,

        /// <summary>
        /// The resource owner password credentials
        /// </summary>
        Password,

        /// <summary>
        /// A fixed token given in the settings, with no login
        /// </summary>
        StaticToken,

        /// <summary>
        /// No token
        /// </summary>
        None
    }
}
