/*
 * Manages the locally stored login. After a sign-in it reads the login and COL number claims from
 * the access token and stores them with the refresh token through the cache repository, each field
 * DPAPI-protected at machine scope and Base64-encoded. GetAsync reverses that encoding and deletes
 * the stored entry when it cannot be decoded. LogoutAsync revokes the refresh token at the server
 * before clearing the token manager cache and the "login" cache entry.
 * LogoutIfTokenIsInvalidOrExpired deletes that entry when the token manager's last call failed
 * with 401 or 400.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using System.Security.Cryptography;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Core.Domain.Interfaces.Security;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class LoginRepository : ILoginRepository
    {
        private readonly IAppHttpClient _appHttpClient;
        private readonly IIntegraCacheRepository _cacheRepository;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// Passed as the optional entropy to both ProtectedData.Protect and Unprotect. Data
        /// protected with one array can only be unprotected with the same bytes, so changing it
        /// makes every stored login unreadable.
        /// </summary>
        private readonly byte[] _aditionalEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public LoginRepository(
            IAppHttpClient appHttpClient,
            IIntegraCacheRepository cacheRepository,
            IJwtTokenManager jwtTokenManager,
            IIntegraLogger logger)
        {
            // Every dependency is required, so a null fails construction immediately rather than
            // at first use.
            _appHttpClient = appHttpClient ?? throw new ArgumentNullException(nameof(appHttpClient));
            _cacheRepository = cacheRepository ?? throw new ArgumentNullException(nameof(cacheRepository));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Completes a sign-in for an authorization code. It is accepted only while options carry
        /// an authorization code and no refresh token. The returned model holds the plain values,
        /// and the same model is what AddOrUpdateAsync stores in encrypted form.
        /// </summary>
        public async Task<LoginSensitiveInfoModel> LoginAsync(JwtTokenOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            if (string.IsNullOrEmpty(options.AuthorizationCode))
            {
                throw new InvalidOperationException("O código de autorização não foi informado.");
            }

            // A refresh token already present on options is treated as an existing session, so a
            // second login must go through LogoutAsync first.
            if (!string.IsNullOrEmpty(options.RefreshToken))
            {
                throw new InvalidOperationException("Já existe um usuário logado.");
            }

            // Clears what the token manager holds for these options before asking it for token
            // info, so the claims below are not read from state left by an earlier session.
            _jwtTokenManager.CleanCache(options);

            var tokenInfo = await _jwtTokenManager
                .GetTokenInfo(options)
                .ConfigureAwait(false);

            // The "sub" claim (login) and the "Col" claim must both be present as strings. A token
            // missing either ends the login with an IntegraException, and nothing is stored.
            if (!tokenInfo.TryGetClaim<string>("sub", out string login))
            {
                throw new IntegraException("Não foi possível obter informação de login do token de acesso.");
            }

            if (!tokenInfo.TryGetClaim<string>("Col", out string numeroCol))
            {
                throw new IntegraException("Não foi possível obter o número COL do token de acesso.");
            }

            // RefreshToken is read from options after GetTokenInfo has run, not from the token
            // info itself.
            LoginSensitiveInfoModel user = new LoginSensitiveInfoModel
            {
                Login = login,
                NumeroCol = numeroCol,
                RefreshToken = options.RefreshToken
            };

            await AddOrUpdateAsync(user).ConfigureAwait(false);

            return user;
        }

        /// <summary>
        /// Revokes the refresh token held in options at the server, then clears local state. The
        /// cleanup steps run only after a success status; on failure EnsureSuccessStatusCode throws
        /// and leaves the token manager cache and the stored login as they were.
        /// </summary>
        public async Task LogoutAsync(JwtTokenOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            if (string.IsNullOrEmpty(options.RefreshToken))
            {
                throw new InvalidOperationException("Nenhum usuário logado no sistema.");
            }

            HttpRequestMessage request = new HttpRequestMessage();
            // The revocation address is derived from the token address by text replacement: an
            // Address ending in "/connect/token" becomes one ending in "/connect/revocation". An
            // Address without that segment is used unchanged.
            request.RequestUri = new Uri(options.Address.Replace("/connect/token", "/connect/revocation"));
            request.Method = HttpMethod.Post;

            // Form fields of a token revocation request; the hint tells the server the token is a
            // refresh token. A null client id or secret is sent as an empty value rather than
            // omitted.
            List<KeyValuePair<string, string>> kvp = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("client_id", options.ClientId ?? string.Empty),
                new KeyValuePair<string, string>("client_secret", options.ClientSecret ?? string.Empty),
                new KeyValuePair<string, string>("token", options.RefreshToken ?? string.Empty),
                new KeyValuePair<string, string>("token_type_hint", "refresh_token")
            };

            request.Content = new FormUrlEncodedContent(kvp);

            // An access token obtained for the same options authenticates the revocation call.
            string token = await _jwtTokenManager
                .GetToken(options)
                .ConfigureAwait(false);

            // The header is set on the shared client's DefaultRequestHeaders, so it stays on that
            // client instance for later requests that do not set their own Authorization header.
            _appHttpClient.Instance.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            // Blocks on the send. A non-success status throws HttpRequestException here, before
            // any local state is cleared.
            _appHttpClient.Instance.SendAsync(request).GetAwaiter().GetResult().EnsureSuccessStatusCode();

            _jwtTokenManager.CleanCache(options);

            // Removing the stored login makes GetAsync return null afterwards.
            await _cacheRepository
                .DeleteAsync("login")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Stores a login with each field converted from a UTF-8 string to DPAPI-protected bytes
        /// and then to Base64. The encoded values go into a new model, so the caller's entity keeps
        /// its plain values. Every field must be non-null, since Encoding.UTF8.GetBytes rejects
        /// null.
        /// </summary>
        public async Task AddOrUpdateAsync(LoginSensitiveInfoModel entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // If protection of a field fails, ProtectDataForCurrentMachine yields an empty array
            // and that field is stored empty instead of raising an error.
            LoginSensitiveInfoModel worker = new LoginSensitiveInfoModel
            {
                Login = Convert.ToBase64String(ProtectDataForCurrentMachine(Encoding.UTF8.GetBytes(entity.Login))),
                NumeroCol = Convert.ToBase64String(ProtectDataForCurrentMachine(Encoding.UTF8.GetBytes(entity.NumeroCol))),
                RefreshToken = Convert.ToBase64String(ProtectDataForCurrentMachine(Encoding.UTF8.GetBytes(entity.RefreshToken)))
            };

            await _cacheRepository
                .AddOrUpdateAsync(worker)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the decrypted login from the "login" cache entry. It returns null when there is
        /// no entry, when the entry cannot be decoded, or when its refresh token comes back empty.
        /// </summary>
        public async Task<LoginSensitiveInfoModel> GetAsync()
        {
            string content = await _cacheRepository
                .GetAsync("login")
                .ConfigureAwait(false);

            if (!string.IsNullOrEmpty(content))
            {
                // Decoding runs in the reverse order of AddOrUpdateAsync: Base64 to DPAPI
                // unprotect to UTF-8 string.
                var loginData = JsonConvert.DeserializeObject<LoginSensitiveInfoModel>(content);
                // Any failure here, such as a field that is missing or is not valid Base64, is
                // treated as corruption. It is logged and the entry is deleted, so the next call
                // finds nothing stored.
                try
                {
                    loginData.Login = Encoding.UTF8.GetString(UnprotectDataForCurrentMachine(Convert.FromBase64String(loginData.Login)));
                    loginData.NumeroCol = Encoding.UTF8.GetString(UnprotectDataForCurrentMachine(Convert.FromBase64String(loginData.NumeroCol)));
                    loginData.RefreshToken = Encoding.UTF8.GetString(UnprotectDataForCurrentMachine(Convert.FromBase64String(loginData.RefreshToken)));
                }
                catch (Exception)
                {
                    _logger.Error(GetType().Name, "Dados de login corrompidos.");
                    await _cacheRepository.DeleteAsync("login").ConfigureAwait(false);
                    return null;
                }

                // A field DPAPI cannot unprotect decodes to an empty string without reaching the
                // catch above, so this check is where that case surfaces. Such an entry is not
                // deleted.
                if (string.IsNullOrEmpty(loginData.RefreshToken))
                {
                    return null;
                }

                return loginData;
            }

            return null;
        }

        /// <summary>
        /// Probes the token through GetTokenInfo and returns false if that succeeds. On failure it
        /// deletes the stored login and returns true only when the token manager's last status was
        /// 401 Unauthorized or 400 Bad Request. Any other failure is rethrown unchanged, and the
        /// token manager cache is not cleared here.
        /// </summary>
        public async Task<bool> LogoutIfTokenIsInvalidOrExpired(JwtTokenOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            try
            {
                var tokenInfo = await _jwtTokenManager
                    .GetTokenInfo(options)
                    .ConfigureAwait(false);

                return false;
            }
            catch (Exception)
            {
                HttpStatusCode lastStatusCode = _jwtTokenManager.GetLastStatusCode(options);

                if (lastStatusCode == HttpStatusCode.Unauthorized || lastStatusCode == HttpStatusCode.BadRequest)
                {
                    _logger.Warning(GetType().Name, "Token de login expirado.");
                    await _cacheRepository.DeleteAsync("login").ConfigureAwait(false);
                    return true;
                }

                throw;
            }
        }

        /// <summary>
        /// Encrypts with DPAPI at LocalMachine scope, so the result can be decrypted on this
        /// machine by any process but not on another machine. A CryptographicException yields an
        /// empty array instead of propagating.
        /// </summary>
        private byte[] ProtectDataForCurrentMachine(byte[] data)
        {
            try
            {
                return ProtectedData.Protect(data, _aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Counterpart of ProtectDataForCurrentMachine with the same entropy and scope. Data from
        /// another machine, or data protected with different entropy, yields an empty array instead
        /// of an exception.
        /// </summary>
        private byte[] UnprotectDataForCurrentMachine(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, _aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                return new byte[0];
            }
        }
    }
}
