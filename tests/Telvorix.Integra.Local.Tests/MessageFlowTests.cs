/*
 * Drives pulling and retrying through the app services, with TestWebServer answering the token,
 * revocation, Oferta and download requests from Answer. The pull test logs in with an encrypted
 * authorization code, pulls the same download twice and logs out. It then checks that the post was
 * stored once and queued once for its plugin. The retry test adds an incoming and an outgoing
 * message and records a retryable failure for each. It expects the incoming message back in its
 * plugin queue and the outgoing one in the send queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Application.Interfaces.Login;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;
using Xunit;

namespace Telvorix.Integra.Local.Tests
{
    [Collection("CouchDB")]
    public class MessageFlowTests : IDisposable
    {
        /// <summary>
        /// Static, so every Oferta answer in a run reports the same system and type.
        /// </summary>
        private static readonly Guid OfferSystem = Guid.NewGuid();
        private static readonly Guid OfferType = Guid.NewGuid();
        private readonly IntegraFixture _integra;
        private readonly TestWebServer _web;
        private readonly JwtTokenOptions _options;
        /// <summary>
        /// Body returned for the download path; the pull test sets it before calling Pull.
        /// </summary>
        private string _download;

        public MessageFlowTests(IntegraFixture integra)
        {
            _integra = integra;
            _web = new TestWebServer(Answer);
            _options = new JwtTokenOptions
            {
                Address = new Uri(_web.Address, "connect/token").ToString(),
                ClientId = "integra-local-" + Guid.NewGuid().ToString("N"),
                GrantType = JwtTokenGrantType.AuthorizationCode
            };
        }

        public void Dispose() => _web.Dispose();

        /// <summary>
        /// Base64url without padding: '+' becomes '-', '/' becomes '_' and trailing '=' is removed,
        /// so {"alg":"none"} becomes eyJhbGciOiJub25lIn0.
        /// </summary>
        private static string Base64Url(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Routes by path suffix and body contents; any unmatched request gets null.
        /// </summary>
        private string Answer(string path, string body)
        {
            // An unsigned token whose payload carries sub ana and Col 321; the third segment is
            // the literal x.
            var token = Base64Url("{\"alg\":\"none\"}") + "." + Base64Url("{\"sub\":\"ana\",\"Col\":\"321\"}") + ".x";
            // Only the authorization-code grant with codigo-1, the code that Login encrypts,
            // returns refresh token rt-1. A refresh with rt-1 gets a new access token without a
            // refresh token.
            if (path.EndsWith("/connect/token") && body.Contains("grant_type=authorization_code") && body.Contains("code=codigo-1"))
                return JsonConvert.SerializeObject(new { access_token = token, expires_in = 3600, refresh_token = "rt-1" });
            if (path.EndsWith("/connect/token") && body.Contains("refresh_token=rt-1"))
                return JsonConvert.SerializeObject(new { access_token = token, expires_in = 3600 });
            if (path.EndsWith("/connect/revocation"))
                return "{}";
            if (path.EndsWith("/Oferta"))
                return JsonConvert.SerializeObject(new { sistemaGuid = OfferSystem, sistemaDescricao = "Folha", tipoMensagemGuid = OfferType, tipoMensagemDescricao = "Férias" });
            if (path.EndsWith("/download"))
                return _download;
            return null;
        }

        private Task<LoginInfoVM> Login() => _integra.Get<ILoginAppService>().Login(new LoginVM
        {
            EncryptedAuthorizationCode = new SymmetricCrypt().Encrypt("codigo-1", LoginCryptKeys.AuthorizationCodeKey, LoginCryptKeys.AuthorizationCodeIV),
            JwtTokenOptions = _options
        });

        private Task Logout() => _integra.Get<ILoginAppService>().Logout(new LogoutVM { JwtTokenOptions = _options });

        private MessageModel Read(Guid id) => _integra.Query
            .SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel { Ids = new[] { id }, IsUnknownDatabase = true })
            .Single();

        private List<T> Drain<T>(string queue)
        {
            var items = new List<T>();
            for (var item = Dequeue(queue); item != null; item = Dequeue(queue))
                items.Add(JsonConvert.DeserializeObject<T>(item));
            return items;
        }

        private string Dequeue(string queue) => _integra.Query.SendQuery<IntegraQueueQueryVM, string>(new IntegraQueueQueryVM { QueueName = queue });

        [Fact]
        public async Task PulledMessagesAreStoredAndQueuedForTheirPluginOnceEvenWhenPulledTwice()
        {
            // Sets machine_uploaded and makes sure Installations exists in the 32-bit HKLM view
            // before pulling.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.CreateSubKey(@"SOFTWARE\Telvorix.Integra.Local"))
            {
                key.SetValue("machine_uploaded", "1");
                key.CreateSubKey("Installations").Dispose();
            }

            var post = new MessagePullingResultItemVM
            {
                PostGuid = Guid.NewGuid(), Protocolo = Guid.NewGuid(), SistemaOrigem = Guid.NewGuid(), TipoMensagem = Guid.NewGuid(),
                Plugin = "Plugin.Test", PluginQueue = "p" + Guid.NewGuid().ToString("N"), Data = Encoding.UTF8.GetBytes("entrada")
            };
            _download = JsonConvert.SerializeObject(new MessagePullingResultVM { NumeroCol = "321", Posts = new[] { post } });
            // Postman and adm both point at the same TestWebServer, and Answer tells their
            // requests apart by path.
            var config = new MessagePullingQueryConfigVM { JwtTokenOptions = _options, Endpoint = new Uri(_web.Address, "postman"), AdmEndpoint = new Uri(_web.Address, "adm"), NumeroCol = "321" };

            await Login();
            try
            {
                // Pulling the same post twice must still leave one stored message and one plugin
                // queue item.
                Assert.True(await _integra.Get<IMessagePullingAppService>().Pull(new MessagePullingQueryVM(), config));
                Assert.True(await _integra.Get<IMessagePullingAppService>().Pull(new MessagePullingQueryVM(), config));
            }
            finally
            {
                // Logout runs even when a Pull assertion fails.
                await Logout();
            }

            var stored = Read(post.PostGuid);
            Assert.Equal(MessageDirection.IN, stored.Direction);
            Assert.NotEqual(default, stored.ReceivingDateTime);
            Assert.True(stored.Queued);
            // The pulled post is queued under "plugin-" followed by its PluginQueue, holding just
            // its id.
            var queued = Assert.Single(Drain<MessagePluginQueueDataModel>("plugin-" + post.PluginQueue));
            Assert.Equal(new[] { post.PostGuid }, queued.Ids);
        }

        [Fact]
        public async Task RetryPutsFailedMessagesBackInTheirQueues()
        {
            var incoming = MessageDataTests.NewMessage("falhou");
            var outgoing = MessageDataTests.NewMessage("nao enviada");
            outgoing.Direction = MessageDirection.OUT;
            foreach (var message in new[] { incoming, outgoing })
            {
                await _integra.Bus.SendCommand(new MessageAddCommand(message));
                // Success is left unset, so each message gets a failed, retryable result with one
                // message.
                await _integra.Bus.SendCommand(new MessageUpdateResultCommand(new MessageUpdateResultModel { MessageToUpdate = message, CanRetry = true, Messages = new[] { "erro" } }));
            }

            // Incoming messages go back to their plugin queue, and outgoing ones go to the shared
            // send queue.
            _integra.Get<IMessageRetryAppService>().Retry(new MessageRetryVM { Ids = new[] { incoming.Id, outgoing.Id } });

            Assert.Equal(new[] { incoming.Id }, Assert.Single(Drain<MessagePluginQueueDataModel>(incoming.PluginQueue)).Ids);
            // The send queue is shared, so Contains is used rather than Single.
            Assert.Contains(Drain<MessageSendQueueDataModel>("send"), item => item.Id == outgoing.Id);
            foreach (var id in new[] { incoming.Id, outgoing.Id })
            {
                var stored = Read(id);
                // After the retry the result is cleared, the message is marked queued and
                // TryNumber reads 1.
                Assert.Null(stored.Result);
                Assert.True(stored.Queued);
                Assert.Equal(1, stored.TryNumber);
            }
        }
    }
}
