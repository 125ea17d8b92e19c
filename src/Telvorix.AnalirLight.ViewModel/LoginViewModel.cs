/*
 * Drives sign-in through an embedded web browser. WebBrowserNavigated is a WebBrowser Navigated
 * handler that detaches itself once done; it first tries a session from a stored refresh token and
 * otherwise waits for a navigation to the redirect URI to obtain tokens. Tokens from the redirect
 * are checked by ValidaUsuario against the user record fetched over HTTP. SetIdentity then builds
 * a UserContext, starts data sync, stores the installed version and swaps the main window for the
 * queue window. SignOut is the common exit on failure, and effects on other screens go through the
 * event bus and ViewModelLocator's static state.
 */
using AutoMapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Security;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Core.UI.ViewModel.Base;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Messaging;
using Telvorix.AnalirLight.Messaging.Http;
using Telvorix.AnalirLight.Security;
using Application = System.Windows.Application;
using System.Net.Http;
using Telvorix.AnalirLight.ViewModel.ViewModel;

namespace Telvorix.AnalirLight.ViewModel
{
    public class LoginViewModel : TelvorixViewModel
    {
        private readonly IAuthProvider _authProvider;
        private readonly ITokenProvider _tokenProvider;
        private readonly IRepository _repository;
        private readonly ILogger _logger;
        private IEventBus _eventBus;
        private readonly IConfigurationLocator _configurationLocator;
        private readonly IDataSyncService<UserContext> _dataSyncService;
        private IHttpServiceClient<UsuarioServiceClientInitializer> _client;

        /// <summary>
        /// Cookie persistence is suppressed before the auth URI is fetched. The URI call is waited
        /// on with .Result, so construction blocks until it completes, and any exception from it
        /// surfaces wrapped in an AggregateException.
        /// </summary>
        public LoginViewModel(IAuthProvider authProvider, ITokenProvider tokenProvider, IRepository repository, IEventBus eventBus, ILogger logger,
                              IConfigurationLocator configurationLocator, IDataSyncService<UserContext> dataSyncService, IHttpServiceClient<UsuarioServiceClientInitializer> client)
        {
            _authProvider = authProvider;
            _tokenProvider = tokenProvider;
            _dataSyncService = dataSyncService;
            _repository = repository;
            _logger = logger;

            _tokenProvider.SuppressCookiePersistence();
            AuthenticationURL = authProvider.GetAuthUriAsync().Result;

            _eventBus = eventBus;
            _configurationLocator = configurationLocator;
            _client = client;
        }

        /// <summary>
        /// Start URL for the login browser; it is set to an empty string once SetIdentity succeeds.
        /// </summary>
        public string AuthenticationURL { get; set; }

        /// <summary>
        /// Runs on every navigation of the browser it is attached to. Because it is async void, any
        /// exception escaping it would be rethrown on the UI context. Both catch blocks therefore
        /// end it here: unauthorized access is logged and broadcast, and anything else is only
        /// logged.
        /// </summary>
        public async void WebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            try
            {
                var browserControl = sender as WebBrowser;

                if (browserControl == null)
                    return;

                // Item1 is the refresh token and Item2 the access token. A non-empty access token
                // here means a stored session is still usable, so the redirect page is never
                // needed.
                var tokens = await _authProvider.IsAuthorisedUserWithRefreshTokenAsync();
                var refreshToken = tokens.Item1;
                var accessToken = tokens.Item2;

                if (!string.IsNullOrEmpty(accessToken)) // if authenticated, load page normally
                {
                    // Shrinking the browser to zero size hides it while identity is set up.
                    browserControl.Height = 0;
                    browserControl.Width = 0;

                    // On success the handler removes itself, so later navigations do nothing. On
                    // failure SetIdentity has already signed out, and the login page is shown
                    // again.
                    if (await SetIdentity(false, accessToken, refreshToken))
                    {
                        browserControl.Navigated -= WebBrowserNavigated;
                        AuthenticationURL = string.Empty;
                    }
                    else
                        ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginPage);
                }
                else if (e.Uri.AbsoluteUri.StartsWith(ClientApp.REDIRECT_URI))
                {
                    browserControl.Height = 0;
                    browserControl.Width = 0;

                    // The full redirect URI, carrying the authorization response, is handed to the
                    // provider to exchange for tokens.
                    tokens = await _authProvider.IsAuthorisedUserAsync(e.Uri.AbsoluteUri);
                    refreshToken = tokens.Item1;
                    accessToken = tokens.Item2;

                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        // Item1 says whether the user may proceed, Item2 is the alert text and
                        // Item3 an optional help link. A rejected user is signed out before the
                        // alert is published, so no tokens are left behind.
                        var validacao = ValidaUsuario(accessToken);

                        if (!validacao.Item1)
                        {
                            await SignOut();
                            _eventBus.Publish(new NotifyOpenAlertMessageEvent("Usuário inválido", validacao.Item2, validacao.Item3));

                            ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginPage);
                        }
                        else
                        {
                            if (await SetIdentity(false, accessToken, refreshToken))
                            {
                                browserControl.Navigated -= WebBrowserNavigated;
                                AuthenticationURL = string.Empty;
                            }
                            else
                                ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginPage);
                        }
                    }
                    else
                    {
                        // No access token came back from the redirect, so the user stays
                        // unauthenticated and returns to the login page.
                        ViewModelLocator.IsUserAuthenticated = false;
                        ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginPage);
                    }
                }
                else
                {
                    dynamic head = ((dynamic)browserControl.Document).documentElement;
                    string conteudo = head.InnerHtml;
                }
            }
            catch (UnauthorizedAccessException unEx)
            {
                _logger.Error(unEx);
                _eventBus.Publish(new UnAuthorizedAccessEventMessage());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Despite its name it does not look for a stored session: it unconditionally marks the
        /// user unauthenticated and shows the login page.
        /// </summary>
        public void CheckIfSessionExists()
        {
            ViewModelLocator.IsUserAuthenticated = false;
            ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginPage);
        }

        /// <summary>
        /// Returns whether the user ended up authenticated. With activeSession true it only checks
        /// the stored version record; with false, the value both calls in this class pass, it
        /// builds a UserContext from the access token. A false result always ends in SignOut, and a
        /// true one registers the tokens and replaces the main window with the queue window.
        /// </summary>
        private async Task<bool> SetIdentity(bool activeSession = false, string accessToken = null, string refreshToken = null)
        {
            UserContext userContext = null;

            var isAuthenticated = false;

            if (activeSession)
            {
                // CheckVersaoInstalada already signs out on a mismatch, so this early return skips
                // the second SignOut further down.
                var firstLoginPerformed = await CheckVersaoInstalada();
                isAuthenticated = firstLoginPerformed;

                if (!isAuthenticated)
                    return isAuthenticated;

                _eventBus.Publish(new NotifyUserContextRefreshEvent());
            }
            else
            {
                try
                {
                    _eventBus.Publish(new ToggleLoadingEvent { Show = true });
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        // The permitted year comes from the Telvorix.AnalirAnoBase setting. A
                        // non-numeric value makes int.Parse throw FormatException, which the
                        // UnauthorizedAccessException catch below does not handle, so it reaches
                        // the caller's general catch.
                        var anoExercicio = int.Parse(TelvorixDepedencyContainer.Get<IConfigurationLocator>().GetConfigValue("Telvorix.AnalirAnoBase"));

                        userContext = new UserContext
                        {
                            Login = _tokenProvider.ExtractUserLoginFromIdentityToken(accessToken),
                            NumeroCol = _tokenProvider.ExtractUserLicenceFromIdentityToken(accessToken),
                            PermittedAnoExercicio = anoExercicio
                        };

                        // The returned task is not awaited, so login continues while the sync
                        // runs, and sync failures are not observed here.
                        _dataSyncService.SyncAsync(userContext);
                    }

                    _eventBus.Publish(new NotifyUserContextRefreshEvent());
                    // Records the current version and endpoint so that a later
                    // CheckVersaoInstalada can detect an upgrade or a server change.
                    SaveVersaoInformacao();
                    _eventBus.Publish(new ToggleLoadingEvent { Show = false });
                    isAuthenticated = true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    // The loading overlay is hidden on this path too; isAuthenticated false then
                    // leads to SignOut.
                    _eventBus.Publish(new ToggleLoadingEvent { Show = false });
                    _logger.Error(ex);
                    isAuthenticated = false;
                }
            }

            if (!isAuthenticated)
                await SignOut();
            else
            {
                // Under a lock on this instance, registers the user info, marks the session
                // authenticated, closes the login window and asks for the queue window to open.
                lock (this)
                {
                    _authProvider.CheckCreationUserInfo(refreshToken, accessToken);

                    ViewModelLocator.IsUserAuthenticated = true;

                    Application.Current.MainWindow.Close();
                    _eventBus.Publish(new NotifyOpenQueueWindowEvent());
                }
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Keeps exactly one VersaoInstalada row: all rows are deleted, then one is saved with the
        /// executing assembly's version and the Telvorix.BaseUrl setting. Failures are only logged,
        /// so login proceeds without a record.
        /// </summary>
        private void SaveVersaoInformacao()
        {
            try
            {
                _repository.DeleteAll<VersaoInstalada>();

                _repository.Save(new VersaoInstalada
                {
                    Id = System.Guid.NewGuid(),
                    Versao = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    Endpoint = _configurationLocator.GetConfigValue("Telvorix.BaseUrl")
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private async Task<bool> CheckVersaoInstalada()
        {
            VersaoInstalada versaoInstalada = null;
            try
            {
                versaoInstalada = _repository.Get<VersaoInstalada>().FirstOrDefault();
            }
            catch (Exception)
            {
                _logger.Info("Version information not present..logging out");
                await SignOut();
                return false;
            }

            if (versaoInstalada != null)
            {
                if (versaoInstalada.Endpoint != _configurationLocator.GetConfigValue("Telvorix.BaseUrl") ||
                   versaoInstalada.Versao != System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())
                {
                    await SignOut();
                    _logger.Info("BaseUrl or Version changed. Logging out..");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;

        }

        /// <summary>
        /// The cleanup steps run in order inside one try, so a failure, for example while revoking
        /// the token, skips the later steps. The authenticated flag is reset and the window is
        /// resized to 450 by 550 regardless.
        /// </summary>
        public async Task SignOut()
        {
            try
            {
                _repository.DeleteAll<UserContext>();

                _dataSyncService.ClearAuthToken();
                await _tokenProvider.RevocateRefreshTokenAsync();
                _authProvider.DeleteUserInfo();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }


            ViewModelLocator.IsUserAuthenticated = false;
            _eventBus.Publish(new WindowResizeEvent { Width = 450, Height = 550 });
        }

        /// <summary>
        /// ConfigureAwait(false) keeps this method's continuation off the UI thread, which
        /// ValidaUsuario blocks with .Result. Any failure yields a placeholder with TemModuloAnalir
        /// true and TipoUsuarioId 0.
        /// </summary>
        private async Task<UsuarioAnalirViewModel> GetInformacoesUsuario()
        {
            try
            {
                return await _client.InvokeAsync<UsuarioAnalirViewModel>("UsuarioAnalir", HttpMethod.Get).ConfigureAwait(false);
            }
            catch
            {
                return new UsuarioAnalirViewModel { TemModuloAnalir = true };
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failing one decides the message:
        /// administrator type 1, client type 3, no Analir module, no Proemp in the token (the only
        /// result with a help link), then type 0. For example, when the HTTP call fails, the
        /// placeholder passes the module check and, if a Proemp is present, is rejected as not
        /// found.
        /// </summary>
        private Tuple<bool, string, string> ValidaUsuario(string token)
        {
            var usuario = GetInformacoesUsuario().Result;

            if (usuario.TipoUsuarioId == 1)
                return Tuple.Create(false, "O usuário está cadastrado com o tipo Administrador, no Portal Analir.\r\n" +
                                "Para prosseguir, é necessário um usuário do tipo operador.", "");

            if (usuario.TipoUsuarioId == 3)
                return Tuple.Create(false, "Usuário está cadastrado com o Tipo Cliente no Portal Analir, entre em contato com o administrador responsável.\r\n" +
                                "Para prosseguir é necessário um usuário do tipo operador.", "");


            if (!usuario.TemModuloAnalir)
                return Tuple.Create(false, "Verifique se sua assinatura do Analir está ativa.", "");

            if (String.IsNullOrEmpty(GetProempFromIdentityToken(token)))
                return Tuple.Create(false, "Verifique se tem Proemp ativa para o usuário.", "https://ajuda.example/usuario-sem-proemp-ativa.html");

            if (usuario == null || usuario.TipoUsuarioId == 0)
                return Tuple.Create(false, "Usuario não foi encontrado.", "");


            return Tuple.Create(true, "Ok", "");
        }

        /// <summary>
        /// Treats the all-zero GUID string as no Proemp. Any exception while reading the token also
        /// gives an empty string, so ValidaUsuario rejects the user.
        /// </summary>
        private string GetProempFromIdentityToken(string token)
        {
            try
            {
                var proemp = _tokenProvider.ExtractUserProempFromIdentityToken(token);
                if (proemp.Equals("00000000-0000-0000-0000-000000000000"))
                    return string.Empty;

                return proemp;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
