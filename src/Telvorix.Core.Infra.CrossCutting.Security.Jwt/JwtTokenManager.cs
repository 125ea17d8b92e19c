/*
 * Obtains OAuth access tokens from a token endpoint and caches them process-wide, keyed by
 * GetCacheKey. GetTokenInfo returns a cached JwtTokenInfo while IsValid holds; otherwise it takes
 * a per-key lock, re-checks the cache and dispatches on options.GrantType to a client-credentials
 * or authorization-code/refresh-token request. Both request methods POST form data synchronously
 * through the instance's HttpClient, parse the JSON reply, store the new JwtTokenInfo in the
 * static cache and return it. The three static dictionaries are shared by every instance, so
 * tokens and status codes outlive any single manager and its disposal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Infra.CrossCutting.Security.Jwt
{
    public class JwtTokenManager : IJwtTokenManager, IDisposable
    {
        #region Static references
        /// <summary>
        /// Status code of the latest authorization-code or refresh-token request per key;
        /// client-credentials requests never write here.
        /// </summary>
        private static ConcurrentDictionary<string, HttpStatusCode> _lastStatusCode = new ConcurrentDictionary<string, HttpStatusCode>();
        /// <summary>
        /// Entries are replaced on renewal and removed only through CleanCache.
        /// </summary>
        private static ConcurrentDictionary<string, JwtTokenInfo> _jwtTokenCache = new ConcurrentDictionary<string, JwtTokenInfo>();
        /// <summary>
        /// One lock object per cache key, so renewals for different clients do not block each
        /// other; CleanCache leaves these entries in place.
        /// </summary>
        private static ConcurrentDictionary<string, Object> _jwtTokenCacheLock = new ConcurrentDictionary<string, Object>();
        #endregion
        #region Private fields
        private readonly HttpClient _httpClient;
        private bool _disposedValue = false;
        #endregion

        public JwtTokenManager()
        {
            this._httpClient = new HttpClient();
        }

        #region Dispose methods
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        public Task<IJwtTokenInfo> GetTokenInfo(JwtTokenOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var cacheKey = options.GetCacheKey();
            var jwtTokenInfo = GetTokenFromCache(cacheKey);

            // Fast path without locking: a present, still-valid token is returned directly.
            if (jwtTokenInfo == null ||
                jwtTokenInfo.IsValid == false)
            {
                lock (GetTokenCacheLock(cacheKey))
                {
                    // Re-read under the lock because another thread may have renewed the token
                    // while this one waited, which avoids a second request to the server.
                    jwtTokenInfo = GetTokenFromCache(cacheKey);
                    if (jwtTokenInfo == null ||
                        jwtTokenInfo.IsValid == false)
                    {
                        jwtTokenInfo = this.GetAccessTokenFromIdentity(options, cacheKey);
                    }
                }
            }

            // All work above is synchronous, so the result is wrapped in an already-completed
            // task, and network or parse failures are thrown from this call itself rather than
            // stored in the task.
            return Task.FromResult<IJwtTokenInfo>(jwtTokenInfo);
        }

        public Task<string> GetToken(JwtTokenOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Blocking here returns at once because GetTokenInfo hands back a completed task.
            var tokenInfo = this.GetTokenInfo(options).GetAwaiter().GetResult();

            return Task.FromResult(tokenInfo?.AccessToken);
        }

        public void CleanCache()
        {
            _jwtTokenCache.Clear();
        }

        public void CleanCache(JwtTokenOptions options)
        {
            var cacheKey = options.GetCacheKey();

            // A missing key is ignored; if another thread removes the entry between this check and
            // TryRemove, the removal fails and InvalidOperationException is thrown.
            if (_jwtTokenCache.ContainsKey(cacheKey))
            {
                if (!_jwtTokenCache.TryRemove(cacheKey, out JwtTokenInfo jwtTokenInfo))
                {
                    throw new InvalidOperationException($"Falha ao remover cache para o cliente {options?.ClientId}.");
                }
            }
        }

        public HttpStatusCode GetLastStatusCode(JwtTokenOptions options)
        {
            var cacheKey = options.GetCacheKey();

            if (_lastStatusCode.ContainsKey(cacheKey))
            {
                return _lastStatusCode[cacheKey];
            }

            // Returns default(HttpStatusCode), numeric 0, when no request for this key has
            // recorded a status.
            return default(HttpStatusCode);
        }

        #region Protected methods
        /// <summary>
        /// The flag makes repeated calls no-ops, and the HttpClient is disposed only when called
        /// from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    if (this._httpClient != null)
                    {
                        this._httpClient.Dispose();
                    }
                }

                this._disposedValue = true;
            }
        }
        #endregion

        #region Static methods
        private static JwtTokenInfo GetTokenFromCache(string cacheKey)
        {
            JwtTokenInfo jwtTokenInfo = null;

            if (_jwtTokenCache.ContainsKey(cacheKey))
            {
                jwtTokenInfo = _jwtTokenCache[cacheKey];
            }

            return jwtTokenInfo;
        }

        /// <summary>
        /// Returns the stored lock object for the key, creating and storing one on first use.
        /// </summary>
        private static Object GetTokenCacheLock(string cacheKey)
        {
            Object tokenCacheLock = null;

            if (_jwtTokenCacheLock.ContainsKey(cacheKey))
            {
                tokenCacheLock = _jwtTokenCacheLock[cacheKey];
            }
            else
            {
                tokenCacheLock = new object();
                _jwtTokenCacheLock[cacheKey] = tokenCacheLock;
            }

            return tokenCacheLock;
        }

        private static string ExtractAccessToken(JObject responseJObject)
        {
            // Matches the property name exactly (ordinal); a missing access_token aborts the
            // renewal with FormatException and leaves the previous cache entry unchanged.
            if (!responseJObject.TryGetValue("access_token", StringComparison.Ordinal, out JToken clientSecret))
            {
                throw new FormatException("Access token não encontrado na resposta do servidor.");
            }

            return clientSecret.Value<string>();
        }

        private static long ExtractExpiresIn(JObject responseJObject)
        {
            // expires_in is read as a number of seconds and becomes JwtTokenInfo.ExpiresIn.
            if (!responseJObject.TryGetValue("expires_in", StringComparison.Ordinal, out JToken clientSecret))
            {
                throw new FormatException("Tempo de expiração não encontrado na resposta do servidor.");
            }

            return clientSecret.Value<long>();
        }

        private static string ExtractRefreshToken(JObject responseJObject)
        {
            if (!responseJObject.TryGetValue("refresh_token", StringComparison.Ordinal, out JToken clientSecret))
            {
                throw new FormatException("Refresh token não encontrado na resposta do servidor.");
            }

            return clientSecret.Value<string>();
        }
        #endregion
        #region Private methods
        private JwtTokenInfo GetAccessTokenFromIdentity(JwtTokenOptions options, string cacheKey)
        {
            // ClientCredentials sends only the client's own credentials; AuthorizationCode is
            // served by the hybrid method, which sends either a refresh token or an authorization
            // code.
            switch (options.GrantType)
            {
                case JwtTokenGrantType.ClientCredentials:
                    return this.GetAccessTokenFromIdentityClientCredentials(options, cacheKey);
                case JwtTokenGrantType.AuthorizationCode:
                    return this.GetAccessTokenFromIdentityClientHybrid(options, cacheKey);
                default:
                    throw new InvalidOperationException($"GrantType {options.GrantType} não suportado.");
            }
        }

        private JwtTokenInfo GetAccessTokenFromIdentityClientCredentials(JwtTokenOptions options, string cacheKey)
        {
            var requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = new Uri(options.Address);
            requestMessage.Method = HttpMethod.Post;
            requestMessage.Content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("grant_type", "client_credentials"),
                new KeyValuePair<string, string>("client_id", options.ClientId),
                new KeyValuePair<string, string>("client_secret", options.ClientSecret),
                new KeyValuePair<string, string>("scope", options.Scope)
            });

            var response = this._httpClient.SendAsync(requestMessage).GetAwaiter().GetResult();
            // A non-success status throws HttpRequestException here, so nothing is cached and any
            // old entry remains.
            response.EnsureSuccessStatusCode();

            var responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            var responseJObject = JObject.Parse(responseText);

            var accessToken = ExtractAccessToken(responseJObject);
            var tokenExpiresIn = ExtractExpiresIn(responseJObject);

            var jwtTokenInfo = new JwtTokenInfo(accessToken, tokenExpiresIn);
            // Overwrites any expired entry for the key so later callers take the fast path.
            _jwtTokenCache[cacheKey] = jwtTokenInfo;

            return jwtTokenInfo;
        }

        private JwtTokenInfo GetAccessTokenFromIdentityClientHybrid(JwtTokenOptions options, string cacheKey)
        {
            var requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = new Uri(options.Address);
            requestMessage.Method = HttpMethod.Post;

            var payload = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id", options.ClientId ?? string.Empty),
                new KeyValuePair<string, string>("client_secret", options.ClientSecret ?? string.Empty),
                new KeyValuePair<string, string>("redirect_uri", options.RedirectUri ?? string.Empty)
            };

            bool authorizationCode = false;

            // A refresh token takes precedence over an authorization code when both are set; with
            // neither, no request is sent.
            if (!String.IsNullOrEmpty(options.RefreshToken))
            {
                payload.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
                payload.Add(new KeyValuePair<string, string>("refresh_token", options.RefreshToken));
            }
            else if (!String.IsNullOrEmpty(options.AuthorizationCode))
            {
                payload.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
                payload.Add(new KeyValuePair<string, string>("code", options.AuthorizationCode));

                authorizationCode = true;
            }
            else
            {
                throw new InvalidOperationException("RefreshToken e AuthorizationCode não informados.");
            }

            requestMessage.Content = new FormUrlEncodedContent(payload);

            var response = this._httpClient.SendAsync(requestMessage).GetAwaiter().GetResult();

            // Recorded before EnsureSuccessStatusCode so GetLastStatusCode also reports failed
            // requests, for example 400 or 401.
            _lastStatusCode[cacheKey] = response.StatusCode;

            response.EnsureSuccessStatusCode();

            var responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            var responseJObject = JObject.Parse(responseText);

            var accessToken = ExtractAccessToken(responseJObject);
            var tokenExpiresIn = ExtractExpiresIn(responseJObject);

            // Only the authorization-code exchange requires a refresh_token in the reply; it is
            // written back into the caller's options, so the next renewal with the same options
            // object takes the refresh-token branch instead of reusing the code.
            if (authorizationCode)
            {
                options.RefreshToken = ExtractRefreshToken(responseJObject);
            }

            var jwtTokenInfo = new JwtTokenInfo(accessToken, tokenExpiresIn);
            _jwtTokenCache[cacheKey] = jwtTokenInfo;

            return jwtTokenInfo;
        }

        #endregion
    }
}
