/*
 * Prepares and starts the Receiver for ReceiverTests. The constructor clears Root, starts a Node
 * CouchDB stub on 5986 and the web stub on 5181, copies the plugins, writes the registry values
 * the plugins look up and lets ReceiverTests.QueuePosts queue its posts. Start then fetches a
 * token, registers the return offer and the queue switches at adm, and hands every queued post to
 * the stub's download endpoint. Only after that does it run Program.Main, sign in and start the
 * service. Posts queued after Start are never sent. The helpers poll stored messages and the
 * outgoing replies until results appear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Belvevik.Guardian.Contracts.Roots;
using IntegraWeb;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Xunit;

namespace Telvorix.Integra.Local.Receiver.Tests
{
    /// <summary>
    /// The Receiver as its Program wires it (test App.config), started as its service starts, after a sign-in, with the
    /// Status and Importacao plug-ins deployed into its PluginDir and the posts of the tests (<see cref="ReceiverTests"/>)
    /// queued at the IntegraWeb stand-in (127.0.0.1:5181) before its first pull. Its CouchDB is a stubs/couchdb started on 127.0.0.1:5986 for
    /// these tests alone, so that the sign-in and the queues of the other Integra tests don't meet its own.
    /// </summary>
    public sealed class ReceiverFixture : IDisposable
    {
        public const string Web = "http://127.0.0.1:5181/";
        /// <summary>
        /// New on every run. Registered at adm in Start and written into every post as its return
        /// offer.
        /// </summary>
        public static readonly Guid OfferReturn = Guid.NewGuid();
        /// <summary>
        /// Deleted at construction, so the plugin folder and the declaration files start empty each
        /// run.
        /// </summary>
        public readonly string Root = "/tmp/telvorix-integra-receiver-tests";
        private readonly Process _couch;
        private readonly IntegraWebServer _web = new IntegraWebServer();
        /// <summary>
        /// Filled by Queue before Start, which sends them in one batch. _queues is sent again by
        /// SwitchOn.
        /// </summary>
        private readonly List<JObject> _posts = new List<JObject>();
        private readonly JArray _queues = new JArray();
        /// <summary>
        /// Set in Start and reused by SwitchOn for adm calls.
        /// </summary>
        private string _token;
        private GuardianService _service;

        public ReceiverFixture()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            var repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "stubs", "couchdb", "server.js"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // Quoting the script path keeps a path with spaces as one argument.
            _couch = Process.Start(new ProcessStartInfo("node", $"\"{Path.Combine(repo, "stubs", "couchdb", "server.js")}\" 5986") { UseShellExecute = false });
            Assert.True(SpinWait.SpinUntil(() => Answers("http://127.0.0.1:5986/"), 30000), "CouchDB stand-in on 5986");
            _web.Start(Web);

            // Copies each plugin's dll and config, plus the shared dlls, into Root/plugins. A file
            // missing from the build output is skipped, so a plugin that was not built is simply
            // not deployed.
            foreach (var plugin in new[] { "Telvorix.Analir.OnPremises.Integra.Status", "Telvorix.Analir.OnPremises.Integra.Importacao" })
                foreach (var name in new[] { plugin + ".dll", plugin + ".dll.config", "Telvorix.Integra.Local.Receiver.Plugin.dll", "Newtonsoft.Json.dll" })
                    if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name)))
                        CopyInto(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(Root, "plugins"));
            // the Belvevik.win folder (Status) and the IRPF 2025 program (Importacao), as their installers register them
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(@"SOFTWARE\WOW6432Node\Belvevik\PrAnalir\2020\DIR_P"))
                key.SetValue("UNC", Path.Combine(Root, "Belvevik.win"));
            // This value is written through the 64-bit registry view, while the one above uses the
            // 32-bit view.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\7532-1603-4425-5818"))
                key.SetValue("InstallLocation", Path.Combine(Root, "irpf") + @"\IRPF2025");
            // Must run before Start, because Start sends whatever has been queued by then.
            ReceiverTests.QueuePosts(this);
            Start();
        }

        /// <summary>
        /// Both resolve from the container Program.Main builds, so they work only once Start has
        /// run.
        /// </summary>
        public IBusQueryHandler Query => AppConfig.Instance.CoreInjector.GetService<IBusQueryHandler>();

        public T Get<T>() where T : class => AppConfig.Instance.CoreInjector.GetService<T>();

        /// <summary>Queues a post for this machine, its queue switched on or off at adm; returns its PostGuid (the message id).</summary>
        public Guid Queue(string plugin, string queue, string grouper, string text, bool queueOn = true)
        {
            // Adds one switch entry per call. A queue used by several posts appears several times,
            // and SwitchOn flips every matching entry.
            _queues.Add(new JObject { ["PluginQueue"] = queue, ["ProcessarFila"] = queueOn });
            var post = new JObject
            {
                ["PostGuid"] = Guid.NewGuid(), ["Protocolo"] = Guid.NewGuid(), ["SistemaOrigem"] = Guid.NewGuid(), ["TipoMensagem"] = Guid.NewGuid(),
                ["OfertaRetornoGuid"] = OfferReturn, ["Plugin"] = plugin, ["PluginQueue"] = queue, ["Agrupador"] = grouper, ["Texto"] = text
            };
            _posts.Add(post);
            return (Guid)post["PostGuid"];
        }

        private void Start()
        {
            // The token request has a form body and no bearer token.
            _token = (string)JObject.Parse(Send("connect/token", "grant_type=client_credentials&client_id=tests&client_secret=tests", null))["access_token"];
            Send("adm/Oferta", new JObject { ["ofertaGuid"] = OfferReturn, ["sistemaGuid"] = Guid.NewGuid(), ["sistemaDescricao"] = "Analir", ["tipoMensagemGuid"] = Guid.NewGuid(), ["tipoMensagemDescricao"] = "Retorno" }.ToString(), _token);
            Send("adm/queue", _queues.ToString(), _token);
            // The stub serves these posts on the Receiver's first pull.
            Send("_stub/download", new JObject { ["Posts"] = new JArray(_posts) }.ToString(), null);

            Program.Main(new string[0]); // builds the container; ServiceBase.Run returns at once outside mono-service
            var request = (HttpWebRequest)WebRequest.Create(Web + "connect/authorize?redirect_uri=http://localhost/cb&state=s&login_hint=operador&col=777");
            request.AllowAutoRedirect = false;
            string code;
            using (var response = request.GetResponse())
                code = response.Headers["Location"].Split('#')[1].Split('&').First(p => p.StartsWith("code=")).Substring(5);
            var options = AppConfig.Instance.JwtTokenOptions;
            // Signs in through the login service directly, with the encrypted code and a copy of
            // the configured JWT options, as the login form would.
            Get<ILoginAppService>().Login(new LoginVM
            {
                EncryptedAuthorizationCode = new SymmetricCrypt().Encrypt(code, LoginCryptKeys.AuthorizationCodeKey, LoginCryptKeys.AuthorizationCodeIV),
                JwtTokenOptions = new JwtTokenOptions { Address = options.Address, ClientId = options.ClientId, ClientSecret = options.ClientSecret, Scope = options.Scope, GrantType = options.GrantType }
            }).GetAwaiter().GetResult();

            _service = Get<GuardianService>();
            // Starts the service's agents in this process. Dispose stops them with
            // StopInteractive.
            _service.StartInteractive(new string[0]);
        }

        /// <summary>Switches a queue on at adm and flags the Receiver's cache of adm's switches for update.</summary>
        public void SwitchOn(string queue)
        {
            // Every entry for the queue is switched on, since a queue can be listed more than
            // once.
            foreach (var switched in _queues.Where(q => (string)q["PluginQueue"] == queue)) switched["ProcessarFila"] = true;
            Send("adm/queue", _queues.ToString(), _token);
            // Without this flag the Receiver could keep acting on its cached, switched-off state.
            Get<IIntegraQueueConfigRepository>().FlagUpdateCache();
        }

        /// <summary>The stored message once it has a result (and at least the given try number).</summary>
        public MessageModel WaitResult(Guid id, int tryNumber = 0)
        {
            MessageModel message = null;
            // Polls for up to 90 seconds until the message is stored, has a result and has reached
            // tryNumber. After a retry, for example, tryNumber 1 skips the result of the first
            // run.
            Assert.True(SpinWait.SpinUntil(() => (message = Read(id)) != null && message.Result != null && message.TryNumber >= tryNumber, 90000), $"resultado da mensagem {id}");
            return message;
        }

        /// <summary>
        /// IsUnknownDatabase lets the lookup find the message without naming its database.
        /// SingleOrDefault gives null while the message is not stored yet.
        /// </summary>
        public MessageModel Read(Guid id, bool includeData = false) => Query
            .SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel { Ids = new[] { id }, IsUnknownDatabase = true, IncludeData = includeData })
            .SingleOrDefault();

        /// <summary>The reply a plug-in handed back for the server under the given grouper (a message out, queued to send), once stored.</summary>
        public JObject WaitReply(string grouper)
        {
            JObject reply = null;
            // Reads the current message database straight from CouchDB, for up to 30 seconds,
            // until an "out" document with this grouper appears.
            Assert.True(SpinWait.SpinUntil(() => (reply = JObject.Parse(new WebClient().DownloadString($"http://127.0.0.1:5986/{Get<IMessageRepository>().GetCurrentDatabaseName()}/_all_docs?include_docs=true"))["rows"]
                .Select(r => (JObject)r["doc"]).FirstOrDefault(d => (string)d["direction"] == "out" && (string)d["grouper"] == grouper)) != null, 30000), $"resposta ao servidor ({grouper})");
            // The message is read again through the query handler with DecompressData, so Data
            // holds the plain JSON the plugin produced.
            var message = Query.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel { Ids = new[] { (Guid)reply["_id"] }, IsUnknownDatabase = true, IncludeData = true, DecompressData = true }).Single();
            return JObject.Parse(System.Text.Encoding.UTF8.GetString(message.Data));
        }

        public void Dispose()
        {
            // The null check covers a constructor that failed before the service was created.
            _service?.StopInteractive();
            _web.Dispose();
            _couch.Kill();
        }

        private static void CopyInto(string file, string dir)
        {
            Directory.CreateDirectory(dir);
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
        }

        private static bool Answers(string url)
        {
            try { using (WebRequest.Create(url).GetResponse()) return true; }
            catch (WebException) { return false; }
        }

        /// <summary>
        /// UploadString posts the body. A bearer header is added only when a token is given.
        /// </summary>
        private static string Send(string path, string body, string token)
        {
            using (var client = new WebClient())
            {
                if (token != null) client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                return client.UploadString(Web + path, body);
            }
        }
    }

}
