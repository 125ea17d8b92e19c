/*
 * Runs the Sender end to end. The constructor starts a CouchDB server on port 5985 unless one
 * already answers there, starts two IntegraWebServer instances on 5082 and 5083, makes sure the
 * Installations registry key exists, and calls Program.Main so that AppConfig.Instance holds the
 * wired container. The single test gets a client-credentials token from 5082. It registers two
 * offers on 5082 but only one on 5083, signs in through ILoginAppService and queues one message
 * per offer. It then starts the GuardianService interactively and polls CouchDB until each message
 * has a result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Belvevik.Guardian.Contracts.Roots;
using IntegraWeb;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Xunit;

namespace TelvoRix.Integra.Local.Sender.Tests
{
    /// <summary>
    /// The Sender as its Program wires it (container chain, SenderService, Guardian threads, SenderAgent loop), against
    /// the CouchDB stand-in and the central servers' stand-in: adm/identity on 5082 and postman on 5083, two instances of
    /// stubs/IntegraWeb, so that an offer the adm knows can be one the postman refuses.
    /// </summary>
    public sealed class SenderTests : IDisposable
    {
        /// <summary>
        /// Address that Answers probes; the node server is started on the same port, 5985, so the
        /// two must change together.
        /// </summary>
        private const string CouchDb = "http://127.0.0.1:5985/";
        /// <summary>
        /// Shared by every helper. Redirects are not followed so that Login can read the code from
        /// the Location header of the authorize response.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        /// <summary>
        /// Serves the adm and identity endpoints on 5082; _postman on 5083 receives the uploads
        /// that the test later lists at _stub/uploads.
        /// </summary>
        private readonly IntegraWebServer _adm = new IntegraWebServer();
        private readonly IntegraWebServer _postman = new IntegraWebServer();
        /// <summary>
        /// Null when a server already answered on 5985, in which case Dispose leaves that server
        /// running.
        /// </summary>
        private readonly Process _couchDb;

        public SenderTests()
        {
            // The servers start before Program.Main, so anything it contacts during startup is
            // already listening.
            _couchDb = StartCouchDb();
            _adm.Start("http://127.0.0.1:5082/");
            _postman.Start("http://127.0.0.1:5083/");
            // Uses the 32-bit view of HKLM; CreateSubKey opens the key if it already exists, so
            // repeated runs do not fail here. Writing under HKLM needs administrative rights.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.CreateSubKey(@"SOFTWARE\Telvorix.Integra.Local"))
                key.CreateSubKey("Installations").Dispose();

            // Runs the program's startup with no arguments; the helpers below reach its container
            // through AppConfig.Instance.
            Program.Main(new string[0]);
        }

        public void Dispose()
        {
            _adm.Dispose();
            _postman.Dispose();
            // Only a process this class started is killed; _couchDb is null when the port already
            // answered.
            if (_couchDb != null && !_couchDb.HasExited)
                _couchDb.Kill();
        }

        private static Process StartCouchDb()
        {
            if (Answers(CouchDb))
                return null;
            // Climbs five directories from the test output folder, so it depends on the build
            // output layout.
            var server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/couchdb/server.js");
            var process = Process.Start(new ProcessStartInfo("node", $"\"{server}\" 5985") { UseShellExecute = false, RedirectStandardOutput = true });
            // Polls up to 60 times at 250 ms, about 15 seconds; if the server never answers, the
            // process is still returned and the later calls fail instead.
            for (var i = 0; i < 60 && !Answers(CouchDb); i++)
                System.Threading.Thread.Sleep(250);
            return process;
        }

        private static bool Answers(string url)
        {
            // Blocks on the request. A refused connection surfaces as an AggregateException from
            // Result and counts as not answering, as does a non-success status.
            try { return Http.GetAsync(url).Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        private static async Task<JToken> Call(HttpMethod method, string url, string token, string json)
        {
            // A null json sends no body, as for the GET of _stub/uploads.
            var request = new HttpRequestMessage(method, url) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var response = await Http.SendAsync(request);
            // The body is parsed whatever the status code, so a non-JSON error response throws
            // here.
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Registers the offer with fresh system and message-type guids on one server only, which
        /// is what lets an offer be known to 5082 and unknown to 5083.
        /// </summary>
        private static async Task PostOffer(string server, string token, Guid offer) =>
            await Call(HttpMethod.Post, server + "adm/Oferta", token, new JObject
            {
                ["ofertaGuid"] = offer, ["sistemaGuid"] = Guid.NewGuid(), ["sistemaDescricao"] = "Folha",
                ["tipoMensagemGuid"] = Guid.NewGuid(), ["tipoMensagemDescricao"] = "Férias"
            }.ToString());

        /// <summary>The user signs in as through the API: the identity server's code, encrypted, to ILoginAppService.Login.</summary>
        private static async Task Login()
        {
            // With redirects off, the response keeps its Location header. login_hint and col fix
            // the user and the col value 321 that later shows up as Numerocol in the upload.
            var authorize = await Http.GetAsync("http://127.0.0.1:5082/connect/authorize?redirect_uri=http://127.0.0.1/cb&state=s&login_hint=ana&col=321");
            var code = authorize.Headers.Location.ToString().Split('#')[1].Split('&').First(p => p.StartsWith("code=")).Substring(5);
            // The code is encrypted with the login key and IV before it is handed to Login.
            await Get<ILoginAppService>().Login(new LoginVM
            {
                EncryptedAuthorizationCode = new SymmetricCrypt().Encrypt(code, LoginCryptKeys.AuthorizationCodeKey, LoginCryptKeys.AuthorizationCodeIV),
                JwtTokenOptions = AppConfig.Instance.JwtTokenOptions
            });
        }

        private static T Get<T>() where T : class => AppConfig.Instance.CoreInjector.GetService<T>();

        /// <summary>
        /// Sends a one-item batch and returns its only result; Single throws if any other count
        /// comes back.
        /// </summary>
        private static async Task<MessageBatchItemResultVM> Send(Guid offer, string text) =>
            (await Get<IMessageAddForSendingAppService>().Send(new MessageAddForSendingCompleteVM
            {
                Config = new MessageAddForSendingConfigVM { JwtTokenOptions = AppConfig.Instance.JwtTokenOptions, AdmEndpoint = new Uri(AppConfig.Instance.WebAdmEndpoint) },
                Data = new[] { new MessageAddForSendingVM { Offer = offer, System = Guid.NewGuid(), Data = Encoding.UTF8.GetBytes(text) } }
            })).Single();

        private static async Task<MessageModel> WaitForResult(Guid id)
        {
            // Polls up to 100 times at 200 ms, about 20 seconds, reading the message from
            // whichever database holds it, until the agent has written a Result.
            for (var i = 0; i < 100; i++)
            {
                var stored = Get<IBusQueryHandler>()
                    .SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel { Ids = new[] { id }, IsUnknownDatabase = true })
                    .Single();
                if (stored.Result != null)
                    return stored;
                await Task.Delay(200);
            }
            throw new TimeoutException($"A mensagem {id} não recebeu resultado.");
        }

        [Fact]
        public async Task TheAgentUploadsTheQueuedMessagesAndRecordsEachResult()
        {
            var tokenResponse = await Http.PostAsync("http://127.0.0.1:5082/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials", ["client_id"] = "teste", ["client_secret"] = "teste"
            }));
            var clientToken = (string)JObject.Parse(await tokenResponse.Content.ReadAsStringAsync())["access_token"];
            var known = Guid.NewGuid();
            var unknownToPostman = Guid.NewGuid();
            // Both offers are known to 5082, but 5083 only learns the first, so the postman
            // refuses the upload for unknownToPostman.
            await PostOffer("http://127.0.0.1:5082/", clientToken, known);
            await PostOffer("http://127.0.0.1:5082/", clientToken, unknownToPostman);
            await PostOffer("http://127.0.0.1:5083/", clientToken, known);

            await Login();
            var delivered = await Send(known, "entregue");
            var refused = await Send(unknownToPostman, "recusada");
            // Success here only means both messages were accepted locally; delivery is checked
            // once the service runs.
            Assert.True(delivered.Success && refused.Success);

            var service = Get<GuardianService>();
            // Starts the Guardian threads in-process; only after this does the agent pick up the
            // queued messages.
            service.StartInteractive(new string[0]);
            try
            {
                var deliveredMessage = await WaitForResult(delivered.Id);
                Assert.True(deliveredMessage.Result.Success);
                Assert.NotNull(deliveredMessage.DeliveryDateTime);
                // Exactly one upload reached 5083, so the refused message was not stored there.
                var upload = Assert.Single(await Call(HttpMethod.Get, "http://127.0.0.1:5083/_stub/uploads", null, null));
                Assert.Equal("entregue", (string)upload["Texto"]);
                // 321 is the col that Login passed in the authorize request.
                Assert.Equal("321", (string)upload["Numerocol"]);

                var refusedMessage = await WaitForResult(refused.Id);
                Assert.False(refusedMessage.Result.Success);
                // A refusal is recorded as final, not retryable, and its messages name the refused
                // offer.
                Assert.False(refusedMessage.Result.CanRetry);
                Assert.Contains(refusedMessage.Result.Messages, m => m.Contains(unknownToPostman.ToString()));
            }
            finally
            {
                // Stops the Guardian threads even when an assertion fails, so they do not outlive
                // the test.
                service.StopInteractive();
            }
        }
    }
}
