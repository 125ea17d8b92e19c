/*
 * Drives the running API over HTTP through the shared ApiFixture. The tests send messages while
 * logged in and find them again with the list, group and by-id queries, and they retry one of
 * them. They check the encrypted login parameters and the one-login rule as LoginFormHelper sees
 * it, receiver processing and plugin telemetry, the refusal of an empty processing-start body, and
 * the performance counters. All tests share one API, one CouchDB and one web stub. Each one keeps
 * its data apart with fresh GUIDs, a random cnpj or names derived from them.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Xunit;

namespace Telvorix.Integra.Local.API.Tests
{
    [Collection("Api")]
    public class ApiTests
    {
        // Fixed: a query's CouchDB view is built from its system and type, and a changed view under the same query id is refused.
        private static readonly Guid Offer = new Guid("a1c0a000-0000-4000-8000-0000000000f1");
        /// <summary>
        /// Offer is registered with SourceSystem and Type by AddOffer. System is the system named
        /// in each sent message and in the query index.
        /// </summary>
        private static readonly Guid SourceSystem = new Guid("a1c0a000-0000-4000-8000-0000000000a1");
        private static readonly Guid Type = new Guid("a1c0a000-0000-4000-8000-0000000000b1");
        /// <summary>
        /// Inside this class the field named System hides the System namespace, so a
        /// namespace-qualified name here would need global::.
        /// </summary>
        private static readonly Guid System = new Guid("a1c0a000-0000-4000-8000-0000000000c1");
        private readonly ApiFixture _api;

        public ApiTests(ApiFixture api) => _api = api;

        /// <summary>
        /// Builds a query body filtered on the cnpj property, starting at the given value. IndexDef
        /// defaults to System and Type. The group query passes an IndexDef with OutputProperties
        /// added, so it uses its own query id; a different view under an existing id is refused.
        /// </summary>
        private static object Query(Guid id, string cnpj, object indexDef = null) => new
        {
            Id = id,
            ViewName = "cnpj",
            IndexDef = indexDef ?? new { System, Type },
            Properties = new[] { new { IndexDef = new { PropertyName = "cnpj" }, StartValue = cnpj } }
        };

        [Fact]
        public async Task SentMessagesAreFoundByTheQueriesAndRetried()
        {
            // A random cnpj makes these two messages the only ones the queries match, even when
            // CouchDB keeps data from earlier runs.
            var cnpj = Guid.NewGuid().ToString("N");
            await _api.AddOffer(Offer, SourceSystem, Type);
            // Sending needs a logged-in user.
            await _api.Login("ana", "321");
            JArray sent;
            try
            {
                // Two messages with the same grouper and cnpj. Json.NET serializes the byte[] Data
                // as base64.
                sent = await _api.Read<JArray>(await _api.Post("api/MessageSend", new[] { "primeira", "segunda" }.Select(text => new
                {
                    Offer, System, Grouper = "empresa-1", Properties = new { cnpj }, Data = Encoding.UTF8.GetBytes(text)
                })));
            }
            finally
            {
                // Logging out in finally keeps a failed send from leaving a session open, which
                // would make the first sign-in of the login test be refused.
                await _api.Client.PostAsync("api/Logout", new StringContent(string.Empty));
            }
            // Each result item carries its own Success flag, and ErrorMessage becomes the
            // assertion text.
            Assert.All(sent, item => Assert.True((bool)item["Success"], (string)item["ErrorMessage"]));
            // Sorted, so the comparisons below do not depend on the order the API returns.
            var ids = sent.Select(item => (Guid)item["Id"]).OrderBy(id => id).ToList();

            var list = await _api.Read<JObject>(await _api.Post("api/MessageQueryListFilter", Query(new Guid("a1c0a000-0000-4000-8000-000000000011"), cnpj)));
            Assert.Equal(2, (int)list["Total"]);
            Assert.Equal(ids, list["Data"].Select(m => (Guid)m["Id"]).OrderBy(id => id));
            // The messages were sent with System, yet they are listed with the offer's
            // SourceSystem, which comes from the registration in AddOffer.
            Assert.All(list["Data"], m => Assert.Equal(SourceSystem, (Guid)m["SourceSystem"]));

            var grouped = await _api.Read<JObject>(await _api.Post("api/MessageQueryGroupFilter", Query(new Guid("a1c0a000-0000-4000-8000-000000000012"), cnpj,
                new { System, Type, OutputProperties = new[] { "doc.grouper" } })));
            // Both messages share grouper "empresa-1", so grouping on doc.grouper yields exactly
            // one row.
            Assert.Equal("empresa-1", (string)Assert.Single(grouped["Data"])["grouper"]);

            (await _api.Client.PutAsync("api/MessageRetry", new StringContent(JsonConvert.SerializeObject(new { Ids = new[] { ids[0] } }), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();

            // Only ids[0] was retried, so it reads TryNumber 1 and the other reads 0. The lookup
            // by id keeps this check independent of the response order.
            var byId = await _api.Read<JArray>(await _api.Post("api/MessageQueryListById", new { Ids = ids }));
            Assert.Equal(new[] { 1, 0 }, ids.Select(id => (int)byId.Single(m => (Guid)m["Id"] == id)["TryNumber"]));
        }

        [Fact]
        public async Task LoginClientSeesTheLoginUntilLogoutAndASecondSignInIsRefused()
        {
            // The login host and redirect come back encrypted with the login-parameters key and
            // IV. Decrypting them must give the web stub's address and its signin-oidc path.
            var parameters = await _api.Read<JObject>(await _api.Client.GetAsync("api/LoginParameters"));
            var crypt = new SymmetricCrypt();
            Assert.Equal(ApiFixture.WebAddress, crypt.Decrypt((string)parameters["LoginHost"], LoginCryptKeys.LoginParametersKey, LoginCryptKeys.LoginParametersIV));
            Assert.Equal(ApiFixture.WebAddress + "signin-oidc", crypt.Decrypt((string)parameters["LoginRedirect"], LoginCryptKeys.LoginParametersKey, LoginCryptKeys.LoginParametersIV));

            using (var client = new LoginFormHelper())
            {
                // The first sign-in succeeds only if no earlier test left a session open.
                await _api.Login("bia", "654");
                // ThrowsAnyAsync is used because the refusal surfaces as the assertion failure
                // raised inside Read, not as an HTTP exception.
                var refused = await Assert.ThrowsAnyAsync<Exception>(() => _api.Login("ana", "321"));
                Assert.StartsWith("500 ", refused.Message); // "Já existe um usuário logado." (the API gives no details)
                var info = await client.GetInfoAsync(_api.ApiAddress);
                // The login and col of the user who is still signed in, since the refused second
                // sign-in changed nothing.
                Assert.Equal(("bia", "654"), (info.Login, info.NumeroCol));

                await client.LogoutAsync(_api.ApiAddress);
                info = await client.GetInfoAsync(_api.ApiAddress);
                // After logout the login is null and the col reads "999".
                Assert.Equal((null, "999"), (info.Login, info.NumeroCol));
                // With nobody signed in, a second logout fails with HttpRequestException.
                await Assert.ThrowsAsync<HttpRequestException>(() => client.LogoutAsync(_api.ApiAddress));
            }
        }

        [Fact]
        public async Task ProcessingReportedByAReceiverIsListed()
        {
            // Fresh ids keep the lookups by service name below on this run's receiver alone,
            // because the API's lists keep receivers from other runs.
            var receiver = Guid.NewGuid();
            var message = Guid.NewGuid();
            (await _api.Post("api/RegisterReceiver", new { ReceiverId = receiver, ReceiverName = "externo-" + receiver })).EnsureSuccessStatusCode();
            (await _api.Post("api/MessageProcessingStart", new { ServiceReceiverId = receiver, ThreadsMax = 2, StartDateTime = DateTime.Now, DataSize = 8, Id = message, Grouper = "empresa-1" })).EnsureSuccessStatusCode();
            (await _api.Post("api/MessageProcessingFinish", new { ReceiverId = receiver, MessageId = message, Success = true, Messages = new[] { "ok" } })).EnsureSuccessStatusCode();
            (await _api.Post("api/PluginInitializeTelemetry", new { ReceiverId = receiver, Plugin = "Plugin.Teste", Grouper = "empresa-1", StartDateTime = DateTime.Now })).EnsureSuccessStatusCode();

            // The processing report uses Portuguese display names as JSON keys. The receiver is
            // found by the name it registered with.
            var processing = (await _api.Read<JArray>(await _api.Client.GetAsync("api/MessageProcessing"))).Single(r => (string)r["Nome do serviço"] == "externo-" + receiver);
            var done = Assert.Single(processing["Últimos processados"]);
            Assert.Equal(message, (Guid)done["Identificação da mensagem"]);
            Assert.True((bool)done["Sucesso"]);
            // The finish call moved the message from in-processing to the last processed list.
            Assert.Empty(processing["Em processamento"]);

            var telemetry = (await _api.Read<JArray>(await _api.Client.GetAsync("api/PluginInitializeTelemetry"))).Single(r => (string)r["Name"] == "externo-" + receiver);
            // A single PluginInitializeTelemetry post for this receiver counts as one
            // initialization.
            Assert.Equal(1, (int)telemetry["InitializeCount"]);
        }

        [Fact]
        public async Task ProcessingStartWithoutBodyIsRefused()
        {
            // A JSON content type with an empty body must be answered with 400, not with a server
            // error.
            var response = await _api.Client.PostAsync("api/MessageProcessingStart", new StringContent(string.Empty, Encoding.UTF8, "application/json"));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task PerformanceCounterGivesProcessorTimeAndAvailableMemory()
        {
            var counters = await _api.Read<JObject>(await _api.Client.GetAsync("api/PerformanceCounter"));

            // Processor time is a percentage, so any reading must lie between 0 and 100.
            Assert.InRange((double)counters["ProcessorTime"], 0, 100);
            // Only the JSON type of the available memory is checked, since its value depends on
            // the machine.
            Assert.Equal(JTokenType.Integer, counters["MemoryAvailable"].Type);
        }
    }
}
