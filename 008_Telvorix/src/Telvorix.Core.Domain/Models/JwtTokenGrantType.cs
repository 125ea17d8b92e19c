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
        Hybrid
    }
}
