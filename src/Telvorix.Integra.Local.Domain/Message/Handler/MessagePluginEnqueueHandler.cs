/*
 * Turns a plugin-enqueue command into queue entries. Messages are grouped by database, source
 * system, type, plugin and grouper, then cut into batches of up to 30, and batches from different
 * groups are made to alternate. Each batch goes to the plugin queue named by its first message as
 * one JSON payload holding the database and the ids. Messages not yet flagged as queued are then
 * marked and saved through the message repository. Handle does all of this synchronously, then
 * raises MessageToPluginReceived with the set of plugin queues used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessagePluginEnqueueHandler : CommandHandler<MessagePluginEnqueueCommand>
    {
        private readonly IIntegraLogger _logger;
        private readonly IMessageRepository _repository;
        private readonly IIntegraQueueRepository _integraQueueRepository;
        private readonly IDateTimeRepository _dateTimeRepository;

        public MessagePluginEnqueueHandler(IBusHandler bus
            , IIntegraLogger logger
            , IMessageRepository repository
            , IIntegraQueueRepository integraQueueRepository
            , IDateTimeRepository dateTimeRepository)
            : base(bus)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._repository = repository ?? throw new ArgumentNullException(nameof(repository));
            this._integraQueueRepository = integraQueueRepository ?? throw new ArgumentNullException(nameof(integraQueueRepository));
            this._dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
        }

        /// <summary>
        /// All work runs synchronously and an already completed task is returned, so any exception
        /// is thrown directly from Handle rather than carried in the task.
        /// </summary>
        public override Task Handle(MessagePluginEnqueueCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            _logger.Debug(this.GetType().Name, "Enviando mensagens para fila de processamento (plugin)...");

            var receivedDevices = EnqueueGrouping(message);

            // Raised only after every batch has been sent and the entities updated; the set holds
            // each plugin queue name once, however many batches went to it.
            MessageToPluginReceived.Raise(new MessageToPluginReceivedEventModel(receivedDevices));

            return Task.FromResult(0);
        }

        private HashSet<string> EnqueueGrouping(MessagePluginEnqueueCommand message)
        {
            var dictQueue = new Dictionary<string, Queue<IEnumerable<MessageModel>>>();

            // The key joins the five fields with commas, so two messages share a group only when
            // all five fields match.
            foreach (var groupedMessages in message.Entity.Messages.GroupBy(e => $"{e.Database},{e.SourceSystem},{e.Type},{e.Plugin},{e.Grouper}"))
            {
                var counter = 0;
                // Batches are lazy Take/Skip views over the group and are read later; counter
                // grows by 30 each pass, so a group of 70 gives views over items 0–29, 30–59 and
                // 60–69, and the next view is empty, ending the loop.
                var itensToProcess = groupedMessages.Take(30);

                while (itensToProcess.Any())
                {
                    if (!dictQueue.TryGetValue(groupedMessages.Key, out var messageQueue))
                    {
                        messageQueue = new Queue<IEnumerable<MessageModel>>();
                        dictQueue.Add(groupedMessages.Key, messageQueue);
                    }

                    messageQueue.Enqueue(itensToProcess);
                    counter += 30;

                    itensToProcess = groupedMessages.Skip(counter).Take(30);
                }
            }

            var listMessages = new List<IEnumerable<MessageModel>>();

            // Each pass takes one batch from every key that still has batches, so with group A of
            // 70 and group B of 20 the first pass yields A1 and B1, and the later passes yield A2
            // and then A3.
            while (dictQueue.Any())
            {
                // Emptied keys are collected here and removed after the foreach, because removing
                // from a Dictionary while enumerating it throws.
                var toRemove = new List<string>();

                foreach (var kvp in dictQueue)
                {
                    if (kvp.Value.Any())
                        listMessages.Add(kvp.Value.Dequeue());

                    if (!kvp.Value.Any())
                        toRemove.Add(kvp.Key);
                }

                foreach (var key in toRemove)
                    dictQueue.Remove(key);
            }

            var receivedDevices = new HashSet<string>();

            foreach (var list in listMessages)
            {
                // A batch is never empty, so FirstOrDefault returns a message; its Database and
                // PluginQueue are used for the whole batch.
                var msg = list.FirstOrDefault();
                receivedDevices.Add(msg.PluginQueue);

                EnqueueMessagesGroup(msg.Database, msg.PluginQueue, list.Select(e => e.Id));

                foreach (var entity in list)
                {
                    // Messages already flagged Queued are still sent, but they keep their
                    // QueuedDateTime and Result and are not saved again.
                    if (!entity.Queued)
                    {
                        entity.Queued = true;
                        entity.QueuedDateTime = _dateTimeRepository.GetNow();
                        entity.Result = null;

                        _repository.Update(entity);
                    }
                }
            }

            return receivedDevices;
        }

        /// <summary>
        /// Waits on the asynchronous add, so each batch is in the queue before the next is sent.
        /// </summary>
        private void EnqueueMessagesGroup(string database, string queue, IEnumerable<Guid> addedMessagesIds)
        {
            _integraQueueRepository.AddMessageAsync(queue, Newtonsoft.Json.JsonConvert.SerializeObject(new MessagePluginQueueDataModel()
            {
                Database = database,
                Ids = addedMessagesIds
            })).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Groups by database and plugin queue, orders each group by database, source system, type
        /// and plugin joined together, sends one queue entry per id, and marks the entities as
        /// EnqueueGrouping does.
        /// </summary>
        private HashSet<string> EnqueueOrdering(MessagePluginEnqueueCommand message)
        {
            var messageGroup = message.Entity.Messages.GroupBy(e => new
            {
                e.Database,
                e.PluginQueue
            });

            var devices = new HashSet<string>();

            foreach (var messages in messageGroup)
            {
                var msgList = messages.OrderBy(e => $"{e.Database}{e.SourceSystem}{e.Type}{e.Plugin}");

                EnqueueMessageBulk(messages.Key.Database, messages.Key.PluginQueue, msgList.Select(e => e.Id));

                if (!devices.Contains(messages.Key.PluginQueue))
                    devices.Add(messages.Key.PluginQueue);

                foreach (var entity in messages)
                {
                    if (!entity.Queued)
                    {
                        entity.Queued = true;
                        entity.QueuedDateTime = _dateTimeRepository.GetNow();
                        entity.Result = null;

                        _repository.Update(entity);
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Each id becomes its own JSON payload with a one-element Ids array.
        /// </summary>
        private void EnqueueMessageBulk(string database, string queue, IEnumerable<Guid> addedMessagesIds)
        {
            _integraQueueRepository.AddMessageBulkAsync(queue, addedMessagesIds.Select(id => Newtonsoft.Json.JsonConvert.SerializeObject(new MessagePluginQueueDataModel()
            {
                Database = database,
                Ids = new[] { id }
            })));
        }
    }
}
