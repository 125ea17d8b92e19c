/*
 * Runs the Health program's two jobs against external services. The first is the "uploadlog"
 * command, which sends log files to the Azurite blob container and deletes those of past days. The
 * second is the database purge agent, driven pass by pass through a subclass. CouchDB state is
 * prepared and checked directly over HTTP with the static Http client, which points at the
 * fixture's CouchDB. The purge test needs the CoreInjector that Program.Main builds, so it builds
 * one if no other test has done so yet.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Xunit;

namespace Telvorix.Integra.Local.Health.Tests
{
    public class HealthTests : IClassFixture<HealthFixture>
    {
        private static readonly string LogDir = Path.Combine("C:", "log");
        /// <summary>
        /// Shared by all tests and never disposed. Get and Put block on .Result.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { BaseAddress = HealthFixture.CouchDb };

        [Fact]
        public void UploadLogSendsEveryLogFileToTheBlobContainerAndDeletesThoseOfPastDays()
        {
            // The test writes one log named for a past day, dated to that day, and one undated log
            // of today. Both carry a random mark, so the blob contents prove they came from this
            // run.
            Directory.CreateDirectory(LogDir);
            var mark = Guid.NewGuid().ToString();
            var old = Path.Combine(LogDir, "soltalin.integra.local.sender.2020-01-02.txt");
            var today = Path.Combine(LogDir, "soltalin.integra.local.receiver.txt");
            File.WriteAllText(old, "sender " + mark);
            File.SetLastWriteTime(old, new DateTime(2020, 1, 2, 10, 0, 0));
            File.WriteAllText(today, "receiver " + mark);

            // Console output is captured to look for the success message, and restored in finally
            // so later output is not lost.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(new[] { "uploadlog" });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Processo executado com sucesso.", output.ToString());
            string machineGuid;
            // The machine GUID written to the registry is part of the blob folder name, together
            // with the machine name.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.OpenSubKey(@"SOFTWARE\Telvorix.Integra.Local"))
                machineGuid = (string)key.GetValue("machine_guid");
            var folder = $"4242/{new Guid(machineGuid)}|{Environment.MachineName}/";
            var container = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient().GetContainerReference("telvorix-integra-log");
            // The past-day file is stored under its own name without the .txt extension. The
            // undated file gets today's date appended, in yyyy-MM-dd form.
            Assert.Equal("sender " + mark, Blob(container, folder + "soltalin.integra.local.sender.2020-01-02"));
            Assert.Equal("receiver " + mark, Blob(container, folder + "soltalin.integra.local.receiver." + DateTime.Today.ToString("yyyy-MM-dd")));
            // Files of past days are deleted after upload. Today's file stays.
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(today));
        }

        [Fact]
        public async Task PurgeAgentDropsTheOldestMessageDatabasesAndRecreatesDrainedQueues()
        {
            // Reuses the container if another test already ran Program.Main. Otherwise
            // BuildContainer runs it once.
            var injector = AppConfig.Instance.CoreInjector ?? BuildContainer();
            var queues = injector.GetService<IIntegraQueueRepository>();
            var queue = "plugin-h" + Guid.NewGuid().ToString("N");
            // One message is added and taken, and the next read finds nothing. This leaves the
            // queue drained.
            await queues.AddMessageBulkAsync(queue, new[] { "{\"item\":1}" });
            Assert.NotNull(await queues.GetMessageAsync(queue));
            Assert.Null(await queues.GetMessageAsync(queue));
            Assert.Null(await queues.GetMessageAsync("send")); // the send queue gets its last_seq, as the Sender gives it
            // the plugin queue was drained ten minutes ago
            var lastSeq = Get($"telvorix-integra-queue-{queue}/last_seq");
            lastSeq["dateTime"] = lastSeq["queueItemDate"] = DateTime.Now.AddMinutes(-10);
            // Writes the document back whole. It still carries the _rev it was read with, which
            // CouchDB requires to accept the update.
            Put($"telvorix-integra-queue-{queue}/last_seq", lastSeq);
            // The current month's database must exist so the test can check that the purge keeps
            // it.
            var current = injector.GetService<IMessageRepository>().CreateCurrentDatabaseIfNotExists();
            foreach (var month in new[] { "200001", "200002" })
                Put("telvorix-integra-messages-" + month, null);

            var agent = new PurgeAgentPasses(injector.GetService<IDatabasesPurgeAppService>());
            // After this pass nothing about the oldest database is logged yet.
            agent.Pass();
            Assert.False(Logged("telvorix-integra-messages-200001"));
            agent.Pass();
            // The queue recreation is reported in the log database later, so the test polls for up
            // to 30 seconds.
            Assert.True(SpinWait.SpinUntil(() => Logged($"A base de dados telvorix-integra-queue-{queue} foi recriada."), 30000));

            Assert.True(Logged("telvorix-integra-messages-200001"));
            var databases = Get("_all_dbs").Select(db => (string)db).ToList();
            // Only the oldest message database is dropped. The next one and the current one
            // remain.
            Assert.DoesNotContain("telvorix-integra-messages-200001", databases);
            Assert.Contains("telvorix-integra-messages-200002", databases);
            Assert.Contains(current, databases);
            Assert.Contains($"telvorix-integra-queue-{queue}", databases);
            // The recreated queue exists and holds no items: the reduced view's values sum to 0.
            Assert.Equal(0, Get($"telvorix-integra-queue-{queue}/_design/QUEUE/_view/_default?reduce=true")["rows"].Sum(row => (int)row["value"]));
        }

        /// <summary>The agent's passes as its loop makes them: the first one only waits.</summary>
        private sealed class PurgeAgentPasses : HealthDatabasesPurgeAgent
        {
            public PurgeAgentPasses(IDatabasesPurgeAppService service) : base(service)
            {
            }

            /// <summary>
            /// Exposes the agent's protected ExecuteInternal so the test runs one pass per call
            /// instead of the agent's loop.
            /// </summary>
            public void Pass() => ExecuteInternal();
        }

        /// <summary>
        /// Running "uploadlog" is used for its side effect: Program.Main leaves the container in
        /// AppConfig.Instance.
        /// </summary>
        private static Core.Infra.CrossCutting.IoC.CoreInjector BuildContainer()
        {
            Program.Main(new[] { "uploadlog" });
            return AppConfig.Instance.CoreInjector;
        }

        /// <summary>
        /// Blobs are stored gzip-compressed. The buffer is rewound before it is decompressed as
        /// UTF-8.
        /// </summary>
        private static string Blob(CloudBlobContainer container, string name)
        {
            var blob = new MemoryStream();
            container.GetBlockBlobReference(name).DownloadToStream(blob);
            blob.Position = 0;
            using (var reader = new StreamReader(new GZipStream(blob, CompressionMode.Decompress), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Looks for the text in any log document's message field. A missing log database makes Get
        /// return null, and "== true" turns that into false.
        /// </summary>
        private static bool Logged(string text) =>
            Get("telvorix-integra-log/_all_docs?include_docs=true")?["rows"].Any(row => ((string)row["doc"]["message"] ?? string.Empty).Contains(text)) == true;

        /// <summary>
        /// Returns null rather than throwing on a non-success status, so callers can handle a
        /// missing database or document.
        /// </summary>
        private static JToken Get(string path)
        {
            var response = Http.GetAsync(path).Result;
            return response.IsSuccessStatusCode ? JToken.Parse(response.Content.ReadAsStringAsync().Result) : null;
        }

        /// <summary>
        /// A null body is sent as an empty string. This is the form used to create a database.
        /// </summary>
        private static void Put(string path, JToken body) =>
            Http.PutAsync(path, new StringContent(body?.ToString() ?? string.Empty, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    }
}
