/*
 * Starts the API and the services it depends on, once for every test in the "Api" collection. The
 * constructor first launches a Node CouchDB stub on port 5987 and waits until it answers. It then
 * starts the in-process IntegraWeb stub on WebAddress, and finally the API on a free loopback
 * port. Tests reach the API through Client and the web stub through Web, and use helpers for JSON
 * posts, success-checked reads, the authorization-code login and offer registration. Dispose stops
 * the hosts and kills the Node process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IntegraWeb;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Xunit;

namespace Telvorix.Integra.Local.API.Tests
{
    /// <summary>
    /// The API as its Program starts it (WebApp.Start&lt;Startup&gt;) on a free loopback port, with the CouchDB stand-in
    /// (a stubs/couchdb of its own on 5987, so that the login record is not shared with other tests) and the central servers' stand-in (stubs/IntegraWeb, started here on the port of App.config).
    /// </summary>
    public sealed class ApiFixture : IDisposable
    {
        /// <summary>
        /// Fixed rather than free: the API is configured to reach the web stub here, and ApiTests
        /// compares the decrypted login parameters with this exact string.
        /// </summary>
        public const string WebAddress = "http://127.0.0.1:5191/";

        /// <summary>
        /// In-process stub that serves connect/authorize, connect/token and adm/Oferta for Login
        /// and AddOffer.
        /// </summary>
        private readonly IntegraWebServer _web = new IntegraWebServer();
        private readonly IDisposable _api;
        /// <summary>
        /// Node child process, kept so Dispose can kill it.
        /// </summary>
        private readonly Process _couch;

        public ApiFixture()
        {
            // Walks up from the test binaries' folder, one directory at a time, until a folder
            // holds stubs/couchdb/server.js.
            var repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "stubs", "couchdb", "server.js"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // UseShellExecute is false, so node runs as a direct child whose Process handle can be
            // killed later.
            _couch = Process.Start(new ProcessStartInfo("node", $"\"{Path.Combine(repo, "stubs", "couchdb", "server.js")}\" 5987") { UseShellExecute = false });
            // Polls for up to 30 seconds. Answers counts any HTTP response as up and only a
            // WebException as down.
            Assert.True(SpinWait.SpinUntil(() => Answers("http://127.0.0.1:5987/"), 30000), "CouchDB stand-in on 5987");
            _web.Start(WebAddress);
            // Binding port 0 makes the OS pick a free port. The listener is stopped again at once
            // so that WebApp.Start can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ApiAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            // The IDisposable returned by WebApp.Start stops the OWIN host when Dispose runs.
            _api = WebApp.Start<Startup>(ApiAddress.ToString());
            Client = new HttpClient { BaseAddress = ApiAddress };
        }

        public Uri ApiAddress { get; }

        public HttpClient Client { get; }

        /// <summary>
        /// Redirects are not followed, so Login can read the Location header of the authorize
        /// response instead of landing on the redirect URI.
        /// </summary>
        public HttpClient Web { get; } = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(WebAddress) };

        public Task<HttpResponseMessage> Post(string route, object body) =>
            Client.PostAsync(route, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));

        /// <summary>
        /// Reads the body before asserting, so a failed status puts code and body into the
        /// assertion message, for example "500 ..."
        /// (LoginClientSeesTheLoginUntilLogoutAndASecondSignInIsRefused checks that prefix).
        /// </summary>
        public async Task<T> Read<T>(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {content}");
            return JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// The login form's work: the identity stand-in's sign-in redirects with a code, which is posted encrypted to api/Login/Post.
        /// </summary>
        public async Task<JObject> Login(string user, string col)
        {
            // login_hint and col go into the query unescaped, so they must be URL-safe as passed.
            var signIn = await Web.GetAsync($"connect/authorize?client_id=integra-local&redirect_uri={Uri.EscapeDataString(WebAddress + "signin-oidc")}&login_hint={user}&col={col}");
            // With a fragment such as "#code=abc&state=s", the first segment "#code=abc" minus the
            // six characters of "#code=" gives "abc". The code must therefore be the fragment's
            // first parameter.
            var code = signIn.Headers.Location.Fragment.Split('&')[0].Substring("#code=".Length);
            // Encrypted with the shared authorization-code key and IV, the form the api/Login/Post
            // body carries.
            var encrypted = new SymmetricCrypt().Encrypt(code, LoginCryptKeys.AuthorizationCodeKey, LoginCryptKeys.AuthorizationCodeIV);
            return await Read<JObject>(await Post("api/Login/Post", new { EncryptedAuthorizationCode = encrypted }));
        }

        /// <summary>
        /// Registers an offer at the adm stand-in, as the maker's portal does.
        /// </summary>
        public async Task AddOffer(Guid offer, Guid sourceSystem, Guid type)
        {
            // Client-credentials token for client "tests", needed as a bearer token by adm/Oferta.
            var token = JObject.Parse(await (await Web.PostAsync("connect/token", new StringContent(
                "grant_type=client_credentials&client_id=tests&client_secret=tests", Encoding.UTF8, "application/x-www-form-urlencoded"))).Content.ReadAsStringAsync());
            // Registers the offer together with the source system and message type it belongs to.
            // ApiTests later expects stored messages to carry this source system.
            var request = new HttpRequestMessage(HttpMethod.Post, "adm/Oferta")
            {
                Content = new StringContent(JsonConvert.SerializeObject(new
                {
                    ofertaGuid = offer, sistemaGuid = sourceSystem, sistemaDescricao = "Folha", tipoMensagemGuid = type, tipoMensagemDescricao = "Férias"
                }), Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            (await Web.SendAsync(request)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Clients go first, then the API host and the web stub, and the CouchDB process is killed
        /// last.
        /// </summary>
        public void Dispose()
        {
            Client.Dispose();
            Web.Dispose();
            _api.Dispose();
            _web.Dispose();
            _couch.Kill();
        }

        /// <summary>
        /// Any completed response, whatever its content, means the server is listening.
        /// </summary>
        private static bool Answers(string url)
        {
            try { using (WebRequest.Create(url).GetResponse()) return true; }
            catch (WebException) { return false; }
        }
    }

    /// <summary>
    /// Every class marked [Collection("Api")] shares one ApiFixture instance, and xUnit does not
    /// run tests of the same collection in parallel.
    /// </summary>
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
