/*
 * Runs one interactive OpenID Connect sign-in in an embedded browser and captures the
 * authorization code it returns. When the form is first shown, it turns off WinINet cookie
 * persistence for the process, builds an authorize request with a fresh nonce and state, and
 * navigates to it. Each later navigation is checked against the redirect URL. On reaching it, the
 * fragment is parsed, and errors or a state mismatch are reported in a message box; otherwise the
 * code is stored. The form then closes, so the caller reads AuthorizationCode after ShowDialog
 * returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web;

namespace Telvorix.Integra.Local.CrossCutting.Security.Login.Forms
{
    public partial class LoginForm : Form
    {
        private readonly Uri _loginAuthorizeUrl;
        private readonly Uri _loginRedirectUrl;

        private readonly string _clientId = "CLIENT_ID_PLACEHOLDER";
        private readonly string _clientScopes = "openid offline_access integra";
        private string _state;

        public LoginForm(Uri loginHostUrl, Uri loginRedirectUrl)
        {
            InitializeComponent();

            _loginAuthorizeUrl = new Uri(loginHostUrl, "connect/authorize");
            _loginRedirectUrl = loginRedirectUrl;
        }

        /// <summary>
        /// Set only when the redirect has no error and a matching state; it stays null if the
        /// dialog is closed or login fails.
        /// </summary>
        public string AuthorizationCode { get; set; }

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref int flag, int dwBufferLength);

        /// <summary>
        /// Returns Base64 of length random bytes, so the text is longer than length: 64 bytes give
        /// 88 characters.
        /// </summary>
        private static string CreateRandomKeyString(int length)
        {
            var randomNumber = new byte[length];
            var rng = new RNGCryptoServiceProvider();
            rng.GetBytes(randomNumber);
            return Convert.ToBase64String(randomNumber);
        }

        private void SuprimirPersistenciaCookies()
        {
            var INTERNET_SUPPRESS_COOKIE_PERSIST = 3;
            var INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81; // 0x00000051

            // A zero handle applies the option to the whole process, not one session; 4 is the
            // byte size of the int flag.
            var result = InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, ref INTERNET_SUPPRESS_COOKIE_PERSIST, 4);
            if (!result)
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        private void LoginForm_Shown(object sender, EventArgs e)
        {
            SuprimirPersistenciaCookies();

            webBrowser.Visible = false;
            ExibirLogin();
        }

        private void ExibirLogin()
        {
            var nonce = CreateRandomKeyString(64);
            var state = Guid.NewGuid().ToString();
            _state = state;
            // The hybrid response type "code id_token" has the server return its parameters in the
            // URL fragment, which is why the redirect handler reads the text after '#'.
            var loginAuthorizeRequest = "?" +
                "client_id=" + _clientId +
                "&response_type=code id_token" +
                "&scope=" + _clientScopes +
                "&redirect_uri=" + _loginRedirectUrl.AbsoluteUri +
                "&nonce=" + nonce +
                "&state=" + state;
            var loginAuthorizeUri = new Uri(_loginAuthorizeUrl, loginAuthorizeRequest);

            webBrowser.Navigated += WebBrowserNavigated;
            webBrowser.Navigate(loginAuthorizeUri);
            webBrowser.Visible = true;
        }

        private void WebBrowserNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url.AbsoluteUri.ToUpperInvariant().StartsWith(_loginRedirectUrl.AbsoluteUri.ToUpperInvariant(), StringComparison.InvariantCulture))
            {
                try
                {
                    // With no '#', IndexOf returns -1 and the start becomes 0, so the whole URL is
                    // parsed; ".../cb#code=abc&state=X" yields "code=abc&state=X".
                    var inicioAuthorizationCode = e.Url.AbsoluteUri.IndexOf('#') + 1;
                    var s = e.Url.AbsoluteUri.Substring(inicioAuthorizationCode);
                    var data = HttpUtility.ParseQueryString(s);
                    webBrowser.Visible = false;
                    var error = data.Get("error");
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageBox.Show(this, error, "Falha ao efetuar login", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (string.IsNullOrEmpty(_state) || !string.Equals(data.Get("state"), _state, StringComparison.Ordinal))
                    {
                        // Rejects the response when no request was sent or the echoed state
                        // differs by ordinal comparison, so the code is not stored.
                        MessageBox.Show(this, "Resposta de login inválida.", "Falha ao efetuar login", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        AuthorizationCode = data.Get("code");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Falha ao efetuar login", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Closing in every redirect case ends the ShowDialog call that LoginFormHelper
                // waits on.
                Close();
            }
        }
    }
}
