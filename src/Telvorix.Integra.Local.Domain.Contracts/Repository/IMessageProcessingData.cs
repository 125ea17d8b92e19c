/*
 * Processing telemetry contract for a single receiver, identified by ReceiverId and ReceiverName.
 * Start records a message from either a MessageModel or a MessageProcessingModel together with the
 * thread maximum. Finish closes it by message id with a success flag and messages. The getters
 * report the start time, counts, current and historical processing, and plugin initialization
 * durations.
 */
using System;
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessageProcessingData
    {
        Guid ReceiverId { get; }

        string ReceiverName { get; }


        void LogInitializeDuration(string plugin, string grouper, DateTime startDateTime);

        void Start(MessageModel model, int threadsMax);

        void Start(MessageProcessingModel model, int threadsMax);

        void Finish(Guid messageId, bool success, IEnumerable<string> messages);

        DateTime GetStartDateTime();

        int GetThreadsMax();

        long GetProcessingCount();

        long GetInitializeCount();

        IEnumerable<MessageProcessingModel> GetAll();

        IEnumerable<MessageProcessingModel> GetHistory();

        PluginInitializeTelemetryModel GetInitializeDurationMin();

        PluginInitializeTelemetryModel GetInitializeDurationMax();

        IEnumerable<PluginInitializeTelemetryModel> GetInitializeHistory();
    }
}
