/*
 * Client for the API's login endpoints, sharing one HttpClient across all calls until Dispose
 * releases it. LoginAsync fetches encrypted login parameters, decrypts them, runs LoginForm on its
 * own STA thread and waits for it to close. A captured authorization code is then encrypted and
 * posted back, and the server's LoginInfo is returned. GetInfoAsync and LogoutAsync are single
 * requests to the same host. A non-success status makes EnsureSuccessStatusCode throw
 * HttpRequestException.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Forms;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces;

namespace Telvorix.Integra.Local.CrossCutting.Security.Login
{
    public class LoginFormHelper : ILoginFormHelper, IDisposable
    {
        private readonly ISymmetricCrypt _symmetricCrypt;
        private readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Guards Dispose so the HttpClient is released once, even if Dispose is called again.
        /// </summary>
        private bool _disposedValue;

        public LoginFormHelper()
        {
            _symmetricCrypt = new SymmetricCrypt();
        }

        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public async Task<LoginInfo> GetInfoAsync(Uri integraApiHostUrl)
        {
            if (integraApiHostUrl is null)
            {
                throw new ArgumentNullException(nameof(integraApiHostUrl));
            }

            // The host URL should end with '/', since relative resolution drops a last path
            // segment that has no trailing slash.
            var uri = new Uri(integraApiHostUrl, "api/login");

            var response = await _httpClient.GetAsync(uri).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var jsonResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize<LoginInfo>(jsonResult);
        }

        public async Task<LoginInfo> LoginAsync(Uri integraApiHostUrl)
        {
            if (integraApiHostUrl is null)
            {
                throw new ArgumentNullException(nameof(integraApiHostUrl));
            }

            // Both URLs are fetched and decrypted before any UI appears, so a network or
            // decryption failure throws without showing the form.
            var (loginHostUrl, loginRedirectUrl) = await GetLoginParameters(integraApiHostUrl).ConfigureAwait(false);

            // Written on the form's thread and read only after Join, which orders the write before
            // the read.
            string authorizationCode = null;

            // The WebBrowser control needs a single-threaded apartment with a message loop, which
            // ShowDialog supplies on this new thread.
            var t = new Thread(() =>
            {
                var loginForm = new LoginForm(loginHostUrl, loginRedirectUrl);
                loginForm.ShowDialog();
                authorizationCode = loginForm.AuthorizationCode;
            });

            // The apartment state must be set before Start; it cannot be changed afterwards.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Blocks the calling thread until the dialog closes.
            t.Join();

            // An empty result means the login was cancelled or failed, so no POST is made and null
            // is returned.
            if (!string.IsNullOrEmpty(authorizationCode))
            {
                var loginInfo = await PostAuthorizationCode(integraApiHostUrl, authorizationCode).ConfigureAwait(false);
                return loginInfo;
            }

            return null;
        }

        public async Task LogoutAsync(Uri integraApiHostUrl)
        {
            if (integraApiHostUrl is null)
            {
                throw new ArgumentNullException(nameof(integraApiHostUrl));
            }

            // Sends an empty JSON body; only the status code is checked.
            var uri = new Uri(integraApiHostUrl, "api/Logout");

            using var requestContent = new StringContent(string.Empty, Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, requestContent).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Only managed disposal releases the HttpClient; the flag is set in either
                    // case.
                    _httpClient.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Uses the AuthorizationCode key and IV from LoginCryptKeys and returns Base64 text.
        /// </summary>
        private string EncryptAuthenticationCode(string value)
        {
            var keyOperational = LoginCryptKeys.AuthorizationCodeKey;
            var ivOperational = LoginCryptKeys.AuthorizationCodeIV;

            var encryptAuthenticationCode = _symmetricCrypt.Encrypt(value, keyOperational, ivOperational);
            return encryptAuthenticationCode;
        }

        /// <summary>
        /// Decrypts with the separate LoginParameters key and IV; a wrong key or an altered value
        /// makes the GCM tag check throw.
        /// </summary>
        private string DecryptParameters(string encryptedValue)
        {
            var keyOperational = LoginCryptKeys.LoginParametersKey;
            var ivOperational = LoginCryptKeys.LoginParametersIV;

            var parametersDecrypt = _symmetricCrypt.Decrypt(encryptedValue, keyOperational, ivOperational);
            return parametersDecrypt;
        }

        private async Task<(Uri loginHostUrl, Uri loginRedirectUrl)> GetLoginParameters(Uri integraApiHostUrl)
        {
            var uri = new Uri(integraApiHostUrl, "api/LoginParameters");

            var response = await _httpClient.GetAsync(uri).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var jsonResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var serializer = new JavaScriptSerializer();
            var parameters = serializer.Deserialize<LoginParameters>(jsonResult);
            parameters.LoginHost = DecryptParameters(parameters.LoginHost);
            parameters.LoginRedirect = DecryptParameters(parameters.LoginRedirect);

            // Both decrypted values must be absolute URIs, or the Uri constructor throws
            // UriFormatException.
            return (new Uri(parameters.LoginHost), new Uri(parameters.LoginRedirect));
        }

        private async Task<LoginInfo> PostAuthorizationCode(Uri integraApiHostUrl, string authorizationCode)
        {
            var uri = new Uri(integraApiHostUrl, "api/Login/Post");
            authorizationCode = EncryptAuthenticationCode(authorizationCode);

            // The code is spliced into the JSON text directly; Base64 contains no quotes or
            // backslashes, so the result stays valid JSON.
            using var requestContent = new StringContent("{ \"EncryptedAuthorizationCode\" : \"" + authorizationCode + "\" }", Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, requestContent).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var jsonResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var serializer = new JavaScriptSerializer();
            var loginInfo = serializer.Deserialize<LoginInfo>(jsonResult);

            return loginInfo;
        }
    }
}
