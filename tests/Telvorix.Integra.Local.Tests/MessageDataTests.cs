/*
 * Integration tests of message storage and queues kept in CouchDB. They go through the fixture's
 * command bus and query dispatcher, the same path the application uses. Helpers wrap the queue
 * queries: a single dequeue, a drain until the query returns null, an item count, and a message
 * read that can search every database. Messages and queues get fresh Guid names in each test, so
 * tests sharing the CouchDB collection and its databases do not see each other's data, except the
 * shared "send" queue, which is filtered by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;
using Xunit;

namespace Telvorix.Integra.Local.Tests
{
    [Collection("CouchDB")]
    public class MessageDataTests
    {
        private readonly IntegraFixture _integra;

        public MessageDataTests(IntegraFixture integra) => _integra = integra;

        /// <summary>
        /// Each call removes and returns the oldest item, or null once the queue is empty.
        /// </summary>
        private string Dequeue(string queue) => _integra.Query.SendQuery<IntegraQueueQueryVM, string>(new IntegraQueueQueryVM { QueueName = queue });

        private List<string> Drain(string queue)
        {
            var items = new List<string>();
            // Stops at the first null, so draining an empty queue gives an empty list.
            for (var item = Dequeue(queue); item != null; item = Dequeue(queue))
                items.Add(item);
            return items;
        }

        /// <summary>
        /// The info query matches by prefix, so the exact name is picked with Single. It throws if
        /// the queue has no entry.
        /// </summary>
        private int ItemCount(string queue) => _integra.Query
            .SendQuery<IntegraQueueInfoQueryVM, IEnumerable<IntegraQueueInfoResultVM>>(new IntegraQueueInfoQueryVM { Prefix = queue })
            .Single(q => q.Name == queue).ItemCount;

        /// <summary>
        /// With no database given, IsUnknownDatabase lets the query look for the id in any
        /// database; DecompressData asks for Data back uncompressed.
        /// </summary>
        private MessageModel Read(Guid id, string database = null, bool includeData = true) => _integra.Query
            .SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel
            {
                Ids = new[] { id }, Database = database, IsUnknownDatabase = database == null, IncludeData = includeData, DecompressData = true
            }).Single();

        /// <summary>
        /// Fresh Protocol, System, Type and PluginQueue values keep each message apart from those
        /// of other tests. The cnpj property is what the list query test filters on.
        /// </summary>
        internal static MessageModel NewMessage(string data, string plugin = "Plugin.Test") => new MessageModel
        {
            Direction = MessageDirection.IN, Protocol = Guid.NewGuid(), System = Guid.NewGuid(), Type = Guid.NewGuid(),
            Plugin = plugin, PluginQueue = "t" + Guid.NewGuid().ToString("N"), CreationDateTime = DateTime.Now,
            Properties = JObject.FromObject(new { cnpj = "12345678000190" }), Data = Encoding.UTF8.GetBytes(data)
        };

        /// <summary>
        /// Returns the same instance, so the caller sees fields the add command set on it, such as
        /// Database and Rev.
        /// </summary>
        private async Task<MessageModel> Add(MessageModel message)
        {
            await _integra.Bus.SendCommand(new MessageAddCommand(message));
            return message;
        }

        [Fact]
        public async Task QueueKeepsFifoOrderEmptiesAndCountsItsItems()
        {
            var queues = _integra.Get<IIntegraQueueRepository>();
            var queue = "plugin-fifo" + Guid.NewGuid().ToString("N");
            foreach (var item in new[] { "1", "2", "3" })
                await queues.AddMessageAsync(queue, item);

            // Three items added; one dequeue returns "1" and leaves 2, then the drain returns "2"
            // and "3" in order and leaves 0.
            Assert.Equal(3, ItemCount(queue));
            Assert.Equal("1", Dequeue(queue));
            Assert.Equal(2, ItemCount(queue));
            Assert.Equal(new[] { "2", "3" }, Drain(queue));
            Assert.Equal(0, ItemCount(queue));
        }

        [Fact]
        public async Task AReadOfAQueueWhoseDatabaseWasDeletedAndTheNoticeOfItsRecreationBothFinish()
        {
            var queue = "send-recreated" + Guid.NewGuid().ToString("N");
            var database = "telvorix-integra-queue-" + queue;
            await _integra.Get<IIntegraQueueRepository>().AddMessageAsync(queue, "1");
            Assert.Equal("1", Dequeue(queue));

            // Health's purge deletes the queue database; the read meets the 404, waits and recreates it, while the
            // notice that the database was created reaches the same process.
            await _integra.Get<ICouchDBContext>().DeleteDatabaseAsync(database);
            // The 500 ms delay gives the read time to meet the missing database before the
            // creation notice is sent.
            var read = Task.Run(() => Dequeue(queue));
            await Task.Delay(500);
            var notice = Task.Run(() => _integra.Query.SendQuery<QueueDatabaseMarkCacheForUpdateModel, bool>(new QueueDatabaseMarkCacheForUpdateModel { Database = database }));

            var both = Task.WhenAll(read, notice);
            // WhenAny returns the combined task only if both finished within 20 seconds; a
            // deadlock between them would return the delay instead.
            Assert.Same(both, await Task.WhenAny(both, Task.Delay(TimeSpan.FromSeconds(20))));
            // The recreated database is empty, so the read finds nothing.
            Assert.Null(read.Result);
        }

        [Fact]
        public async Task MessageAddedAndUpdatedIsReadBackWithItsGzipDataFromItsDatabaseOrAnyDatabase()
        {
            var gzip = _integra.Get<IGZipCompression>();
            var message = NewMessage("unused");
            // Stored data is the gzip of "conteúdo", and Compression marks it so the read can undo
            // it.
            message.Data = gzip.Compress(Encoding.UTF8.GetBytes("conteúdo"));
            message.Compression = "gzip";
            await Add(message);
            Assert.Equal(_integra.Get<IMessageRepository>().GetCurrentDatabaseName(), message.Database);

            message.TryNumber = 2;
            _integra.Get<IMessageRepository>().Update(message);

            var stored = Read(message.Id, message.Database);
            Assert.Equal(2, stored.TryNumber);
            Assert.Equal("conteúdo", Encoding.UTF8.GetString(stored.Data));
            // A read with DecompressData returns plain bytes and clears Compression.
            Assert.Null(stored.Compression);
            // Searching every database must find the same revision the update left on the
            // instance.
            Assert.Equal(message.Rev, Read(message.Id).Rev);
            Assert.Null(Read(message.Id, includeData: false).Data);
            // The size reported is the stored, compressed length, which is what message.Data still
            // holds.
            Assert.Equal(message.Data.Length, _integra.Query.SendQuery<MessageQueryDataSizeModel, int>(new MessageQueryDataSizeModel { Database = message.Database, Id = message.Id }));
        }

        [Fact]
        public async Task ListQueryFindsAddedMessagesBySystemTypeAndProperty()
        {
            var message = await Add(NewMessage("a"));
            var other = NewMessage("b");
            // Same System and Type but a different cnpj, so only the cnpj filter can exclude it;
            // Total 1 proves it did.
            other.System = message.System;
            other.Type = message.Type;
            other.Properties = JObject.FromObject(new { cnpj = "99" });
            await Add(other);

            var result = _integra.Query.SendQuery<MessageQueryListVM, PaginatedResultVM<MessageVM>>(new MessageQueryListVM
            {
                Id = Guid.NewGuid(), ViewName = "cnpj",
                IndexDef = new MessageQueryListIndexDefVM { System = message.System, Type = message.Type },
                Properties = new[] { new MessageQueryListPropertyVM { IndexDef = new MessageQueryListPropertyIndexDefVM { PropertyName = "cnpj" }, StartValue = "12345678000190" } }
            });

            Assert.Equal(1, result.Total);
            Assert.Equal(message.Id, Assert.Single(result.Data).Id);
        }

        [Fact]
        public async Task SendEnqueueQueuesTheMessageForSendingAndMarksItQueued()
        {
            var message = await Add(NewMessage("enviar"));

            await _integra.Bus.SendCommand(new MessageSendEnqueueCommand(new MessageSendEnqueueModel { Message = message }));

            // "send" is shared across tests, so the item is picked by id.
            var item = Drain("send").Select(JsonConvert.DeserializeObject<MessageSendQueueDataModel>).Single(i => i.Id == message.Id);
            Assert.Equal(message.Database, item.Database);
            // DataSize is 6 because "enviar" is six bytes in UTF-8.
            Assert.Equal(6, item.DataSize);
            Assert.True(Read(message.Id).Queued);
        }

        [Fact]
        public async Task PluginEnqueueQueuesTheIdsInThePluginQueueAndMarksThemQueued()
        {
            var first = await Add(NewMessage("1"));
            var second = await Add(NewMessage("2"));
            // Changed only in memory after both adds, so the command receives two messages bound
            // for the same plugin queue and type. It queues them as one item holding both ids in
            // order.
            second.PluginQueue = first.PluginQueue;
            second.Type = first.Type;

            await _integra.Bus.SendCommand(new MessagePluginEnqueueCommand(new MessagePluginEnqueueModel { Messages = new[] { first, second } }));

            var item = JsonConvert.DeserializeObject<MessagePluginQueueDataModel>(Assert.Single(Drain(first.PluginQueue)));
            Assert.Equal(new[] { first.Id, second.Id }, item.Ids);
            Assert.Equal(first.Database, item.Database);
            Assert.True(Read(second.Id).Queued);
        }

        [Fact]
        public async Task UpdateResultStoresTheResultAndRejectsAResultWithoutMessages()
        {
            var message = await Add(NewMessage("r"));
            // Set in memory so the test can show the result update clears it in storage.
            message.Queued = true;

            await _integra.Bus.SendCommand(new MessageUpdateResultCommand(new MessageUpdateResultModel
            {
                MessageToUpdate = message, Success = false, CanRetry = true, Messages = new[] { "falhou" }
            }));

            var stored = Read(message.Id);
            Assert.False(stored.Queued);
            Assert.False(stored.Result.Success);
            Assert.True(stored.Result.CanRetry);
            Assert.Equal(new[] { "falhou" }, stored.Result.Messages);
            // A successful result with no Messages is expected to fail the command; any exception
            // type passes.
            await Assert.ThrowsAnyAsync<Exception>(() => _integra.Bus.SendCommand(new MessageUpdateResultCommand(new MessageUpdateResultModel { MessageToUpdate = stored, Success = true, DeliveryDateTime = DateTime.Now })));
        }
    }
}
