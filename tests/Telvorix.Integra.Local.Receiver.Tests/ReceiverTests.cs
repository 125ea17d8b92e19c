/*
 * Checks the Receiver from pull to stored result. While the fixture is being built, QueuePosts
 * queues six posts: status, a switched-off queue, a plugin that is not installed, an import, an
 * import for a CPF with no declaration, and an import that throws. Their ids are kept in static
 * fields. Each test waits for the stored result of its own message, so the tests do not depend on
 * the order they run in. The last two tests store messages and temp batch records themselves and
 * run stuck recovery directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;
using Xunit;

namespace Telvorix.Integra.Local.Receiver.Tests
{
    /// <summary>Pull → plug-in → result, through the Receiver's agents as its Program wires them.</summary>
    public class ReceiverTests : IClassFixture<ReceiverFixture>
    {
        private const string Status = "Telvorix.Analir.OnPremises.Integra.Status";
        private const string Importacao = "Telvorix.Analir.OnPremises.Integra.Importacao";
        private const string Secao = "classe/rendPJ/colecaoRendPJTitular";
        private const string Cpf = "12345678909";
        private static readonly XNamespace Ns = "http://www.receita.fazenda.gov.br/declaracao";
        /// <summary>
        /// Static because QueuePosts runs from the fixture's constructor, before any test instance
        /// exists. The tests read the ids afterwards.
        /// </summary>
        private static Guid _status, _switchedOff, _missing, _import, _noDeclaration, _throws;
        private readonly ReceiverFixture _receiver;

        public ReceiverTests(ReceiverFixture receiver) => _receiver = receiver;

        /// <summary>
        /// The declaration path under the install location the fixture registers, in a folder named
        /// for the CPF.
        /// </summary>
        private static string Declaration(ReceiverFixture receiver) => Path.Combine(receiver.Root, "irpf", "IRPF2025", "aplicacao", "dados", Cpf, Cpf + "-0000000000.xml");

        /// <summary>
        /// Builds an import payload with one section item for the given CPF. ProtocoloDocumento is
        /// the only other field that differs between the three import posts.
        /// </summary>
        private static string Import(string cpf, string protocolo) => JsonConvert.SerializeObject(new IntegradorReceitaXmlModel
        {
            CpfContribuinte = cpf,
            AnoExercicio = 2025,
            NomeContribuinte = "MARIA DA SILVA",
            NoRaizItem = { Secao },
            Referencia = { [Secao] = new List<string> { "NIFontePagadora" } },
            XmlItem = "<classe><rendPJ><colecaoRendPJTitular><item NIFontePagadora=\"11111111000191\" nomeFontePagadora=\"GRANDE EMPRESA SA\" " +
                      "rendRecebidoPJ=\"50000,00\" contribuicaoPrevOficial=\"5000,00\" impostoRetidoFonte=\"7000,00\" /></colecaoRendPJTitular></rendPJ></classe>",
            ProtocoloDocumento = protocolo
        });

        /// <summary>The posts of these tests, queued by the fixture before the Receiver's first pull.</summary>
        internal static void QueuePosts(ReceiverFixture receiver)
        {
            // Only Cpf gets a declaration file. The second import CPF deliberately has none.
            Directory.CreateDirectory(Path.GetDirectoryName(Declaration(receiver)));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Declaracao.xml"), Declaration(receiver));

            // Two status entries. The test expects one result file per CPF, each holding its
            // status.
            _status = receiver.Queue(Status, "status", "2025", "[{\"CpfContribuinte\":\"12345678909\",\"Status\":3,\"AnoExercicio\":2025},{\"CpfContribuinte\":\"98765432100\",\"Status\":1,\"AnoExercicio\":2025}]");
            // Queued on a queue that adm reports as switched off, so the message stays unprocessed
            // until SwitchOn.
            _switchedOff = receiver.Queue(Status, "desligada", "2025", "[{\"CpfContribuinte\":\"55566677788\",\"Status\":4,\"AnoExercicio\":2025}]", queueOn: false);
            // Names a plugin that is not deployed into the plugin folder.
            _missing = receiver.Queue("Telvorix.Analir.OnPremises.Integra.Inexistente", "inexistente", null, "{}");
            _import = receiver.Queue(Importacao, "importacao", Cpf, Import(Cpf, "IRPF.2025.aaaaaaaa-0000-0000-0000-000000000001"));
            _noDeclaration = receiver.Queue(Importacao, "importacao", "98765432100", Import("98765432100", "IRPF.2025.aaaaaaaa-0000-0000-0000-000000000002"));
            // Same CPF and declaration as the working import. Only the protocol differs, and this
            // one makes the plugin fail.
            _throws = receiver.Queue(Importacao, "importacao-erro", Cpf, Import(Cpf, "protocolo-sem-partes"));
        }

        [Fact]
        public void StatusMessagesArePulledRunInThePluginDomainAndStoredWithTheirSuccessResult()
        {
            var message = _receiver.WaitResult(_status);

            Assert.True(message.Result.Success, string.Join(" ", message.Result.Messages));
            Assert.Equal(new[] { "Status salvo com sucesso." }, message.Result.Messages);
            var dir = Path.Combine(_receiver.Root, "Belvevik.win", "dados", "retornostatus");
            // The status plugin writes one JSON file per CPF, holding the status it was sent.
            Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(Path.Combine(dir, "12345678909.json")))["Status"]);
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(dir, "98765432100.json")))["Status"]);
        }

        [Fact]
        public void AQueueThatAdmSwitchesOffWaitsUntilAdmSwitchesItOn()
        {
            _receiver.WaitResult(_status); // pulled with it, and run after the dequeuer has asked adm about both queues
            // The message is stored but has no result, because its queue is still off.
            Assert.Null(_receiver.Read(_switchedOff).Result);

            _receiver.SwitchOn("desligada");

            var message = _receiver.WaitResult(_switchedOff);
            Assert.True(message.Result.Success, string.Join(" ", message.Result.Messages));
        }

        [Fact]
        public void MessageForAPluginThatIsNotInstalledGetsARetryableNotFoundResult()
        {
            var message = _receiver.WaitResult(_missing);

            Assert.False(message.Result.Success);
            // A missing plugin is marked retryable, so the message can run again once the plugin
            // is installed.
            Assert.True(message.Result.CanRetry);
            Assert.Equal(new[] { "Plugin não encontrado (Telvorix.Analir.OnPremises.Integra.Inexistente)." }, message.Result.Messages);
        }

        [Fact]
        public void ImportMergesTheSectionIntoTheDeclarationWhileACpfWithoutDeclarationGivesTheErrorResult()
        {
            var message = _receiver.WaitResult(_import);

            Assert.True(message.Result.Success, string.Join(" ", message.Result.Messages));
            var titular = XElement.Load(Declaration(_receiver)).Descendants(Ns + "colecaoRendPJTitular").Single();
            Assert.Equal("59000,00", titular.Attribute("totaisRendRecebidoPJ").Value);
            // The backup is checked at once, while the .conf file appears later, so it is polled
            // for up to 30 seconds.
            Assert.True(File.Exists(Path.ChangeExtension(Declaration(_receiver), ".bkp")));
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.ChangeExtension(Declaration(_receiver), ".conf")), 30000));

            Assert.Equal(new[] { "Importado com sucesso." }, message.Result.Messages);

            // The second import's CPF has no declaration file, so its result is the error.
            var noDeclaration = _receiver.WaitResult(_noDeclaration);
            Assert.False(noDeclaration.Result.Success);
            Assert.Equal(new[] { "Erro na integração" }, noDeclaration.Result.Messages);
            // Its grouper is that CPF, which is how WaitReply finds the outgoing reply.
            Assert.Equal(13, (int)_receiver.WaitReply("98765432100")["StatusWorkFlow"]); // the server is told the import failed
        }

        [Fact]
        public void APluginThatThrowsGivesAFailedResultThatIsRunAgainOnRetry()
        {
            var message = _receiver.WaitResult(_throws);
            Assert.False(message.Result.Success);
            Assert.StartsWith("Falha ao executar o plugin " + Importacao, message.Result.Messages.Single());

            // The retry goes through the application service, as the API's retry endpoint would.
            _receiver.Get<IMessageRetryAppService>().Retry(new MessageRetryVM { Ids = new[] { _throws } });

            // Waiting for try number 1 skips the first failure. The later result time shows the
            // plugin really ran again.
            var retried = _receiver.WaitResult(_throws, tryNumber: 1);
            Assert.False(retried.Result.Success);
            Assert.True(retried.Result.DateTime > message.Result.DateTime);
        }

        [Fact]
        public async Task StuckRecoveryQueuesAgainTheBatchAKilledReceiverLeftAndThePluginRunsIt()
        {
            // what a Receiver killed in the middle of a batch leaves: the message stored and dequeued, without result,
            // and the batch's temp file tagged with that run's session
            var message = new MessageModel
            {
                Direction = MessageDirection.IN, Database = _receiver.Get<IMessageRepository>().CreateCurrentDatabaseIfNotExists(), Protocol = Guid.NewGuid(),
                Plugin = Status, PluginQueue = "status", Grouper = "parado", Data = System.Text.Encoding.UTF8.GetBytes("[{\"CpfContribuinte\":\"11122233396\",\"Status\":2,\"AnoExercicio\":2025}]")
            };
            await _receiver.Get<IBusHandler>().SendCommand(new MessageAddCommand(message));
            // A fresh session GUID makes the batch look like one left by an earlier run. Stuck
            // recovery then picks it up.
            _receiver.Get<IMessageTempRepository>().CreateForBatchIds(new MessageTempBatchModel { Database = message.Database, MessageIds = new[] { message.Id }, GuidCurrentSession = Guid.NewGuid() });

            // One recovery run, on the test thread.
            _receiver.Get<IMessageStuckRecoveryAppService>().Execute(CancellationToken.None);

            var recovered = _receiver.WaitResult(message.Id);
            Assert.True(recovered.Result.Success, string.Join(" ", recovered.Result.Messages));
        }

        [Fact]
        public async Task StuckRecoveryDeletesTheBatchItQueuedAgainAfterAnEarlierRunKeptABatchItCouldNotRead()
        {
            var temp = _receiver.Get<IMessageTempRepository>();
            // Points at a database this test never creates, so the batch cannot be read. Recovery
            // keeps it for a later run.
            var unreadable = temp.CreateForBatchIds(new MessageTempBatchModel { Database = "telvorix-integra-messages-000001", MessageIds = new[] { Guid.NewGuid() }, GuidCurrentSession = Guid.NewGuid() });
            _receiver.Get<IMessageStuckRecoveryAppService>().Execute(CancellationToken.None);
            Assert.Contains(unreadable, temp.GetIdsPreviousSession()); // kept for a later run
            // Removed here so it cannot affect the recovery run below.
            temp.Delete(unreadable);

            var message = new MessageModel
            {
                Direction = MessageDirection.IN, Database = _receiver.Get<IMessageRepository>().CreateCurrentDatabaseIfNotExists(), Protocol = Guid.NewGuid(),
                Plugin = "Telvorix.Analir.OnPremises.Integra.Inexistente", PluginQueue = "inexistente", Grouper = "parado-2", Data = System.Text.Encoding.UTF8.GetBytes("{}")
            };
            await _receiver.Get<IBusHandler>().SendCommand(new MessageAddCommand(message));
            var batch = temp.CreateForBatchIds(new MessageTempBatchModel { Database = message.Database, MessageIds = new[] { message.Id }, GuidCurrentSession = Guid.NewGuid() });

            _receiver.Get<IMessageStuckRecoveryAppService>().Execute(CancellationToken.None);

            // The batch was read and queued again, so recovery deleted it, even though an earlier
            // run had kept an unreadable batch.
            Assert.DoesNotContain(batch, temp.GetIdsPreviousSession()); // queued again, so not kept to be queued once more
        }
    }
}
