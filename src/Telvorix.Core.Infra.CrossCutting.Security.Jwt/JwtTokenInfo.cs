/*
 * Holds an access token from a token endpoint with the UTC time it was stored and its lifetime in
 * seconds. The constructor decodes the token's middle segment from base64url into a JObject once,
 * so later claim lookups only read that object. Validity is recomputed from the current time on
 * every read.
 */
using System;
using System.Text;

using Newtonsoft.Json.Linq;

using Telvorix.Core.Domain.Interfaces.Security;

namespace Telvorix.Core.Infra.CrossCutting.Security.Jwt
{
    internal class JwtTokenInfo : IJwtTokenInfo
    {
        #region Constants
        /// <summary>
        /// Safety margin subtracted from ExpiresIn, so a token counts as expired ten minutes early.
        /// </summary>
        private const int ExpirationWindowInSeconds = 600;
        #endregion
        #region Private fields
        private readonly JObject _parsedToken;
        #endregion
        #region Constructors
        public JwtTokenInfo(string accessToken, long expiresIn)
        {
            this.IssueDateTime = DateTime.UtcNow;
            this.AccessToken = accessToken;
            this.ExpiresIn = expiresIn;
            this._parsedToken = ParseAccessToken(accessToken);
        }
        #endregion
        #region Public properties
        public string AccessToken { get; private set; }
        public DateTime IssueDateTime { get; private set; }
        public long ExpiresIn { get; private set; }
        /// <summary>
        /// Example: ExpiresIn 3600 stays valid while fewer than 3000 seconds have passed since
        /// construction; an ExpiresIn of 600 or less is never valid.
        /// </summary>
        public bool IsValid => DateTime.UtcNow.Subtract(this.IssueDateTime).TotalSeconds < this.ExpiresIn - ExpirationWindowInSeconds;
        #endregion
        public bool TryGetClaim<T>(string claim, out T value)
        {
            T valueClaim;
            var claimToken = default(JToken);

            // A missing property yields false and default(T); a present one is converted by
            // JToken.Value<T>.
            if (_parsedToken.TryGetValue(claim, out claimToken))
            {
                valueClaim = claimToken.Value<T>();
                value = valueClaim;

                return true;
            }

            value = default(T);

            return false;
        }

        #region Private methods
        /// <summary>
        /// A token without a dot makes the Split index 1 throw IndexOutOfRangeException.
        /// </summary>
        private static JObject ParseAccessToken(string accessToken)
        {
            // Converte o Access Token para string através do Base64 e desserializa o mesmo para json.
            return JObject.Parse(ConvertAccessTokenDataFromBase64ToString(accessToken.Split('.')[1]));
        }

        private static string ConvertAccessTokenDataFromBase64ToString(string accessTokenPayloadBase64)
        {
            string tokenBase64 = accessTokenPayloadBase64;
            // Maps the URL-safe alphabet back to standard base64 so Convert.FromBase64String
            // accepts it.
            tokenBase64 = tokenBase64.Replace('-', '+').Replace('_', '/');

            // Restores stripped padding: a 22-character segment gets two '=' to reach 24, while a
            // remainder of 1 cannot come from valid base64 and is rejected.
            switch (tokenBase64.Length % 4)
            {
                case 0:
                    break; // No pad chars in this case
                case 2:
                    tokenBase64 += "==";
                    break; // Two pad chars
                case 3:
                    tokenBase64 += "=";
                    break; // One pad char
                default:
                    throw new InvalidOperationException("Illegal base64url string!");
            }

            var tokenArray = Convert.FromBase64String(tokenBase64);

            return Encoding.UTF8.GetString(tokenArray, 0, tokenArray.Length);
        }
        #endregion
    }
}
