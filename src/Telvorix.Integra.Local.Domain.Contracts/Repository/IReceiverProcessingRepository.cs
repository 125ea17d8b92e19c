/*
 * Receiver-keyed counterpart of IMessageProcessingData: each telemetry member takes a receiver
 * Guid first, followed by the same arguments as the single-receiver version. RegisterReceiver
 * stores an id with a name, GetReceiverName looks that name up, and GetReceiversProcessing lists
 * receiver ids.
 */
using System;
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IReceiverProcessingRepository
    {
        void RegisterReceiver(Guid receiverId, string receiverName);

        IEnumerable<Guid> GetReceiversProcessing();

        string GetReceiverName(Guid receiverId);




        void LogInitializeDuration(Guid receiverId, string plugin, string grouper, DateTime startDateTime);


        void Start(Guid receiverId, MessageModel model, int threadsMax);

        void Start(Guid receiverId, MessageProcessingModel model, int threadsMax);

        void Finish(Guid receiverId, Guid messageId, bool success, IEnumerable<string> messages);

        DateTime GetStartDateTime(Guid receiverId);

        int GetThreadsMax(Guid receiverId);

        long GetProcessingCount(Guid receiverId);

        long GetInitializeCount(Guid receiverId);

        IEnumerable<MessageProcessingModel> GetAll(Guid receiverId);

        IEnumerable<MessageProcessingModel> GetHistory(Guid receiverId);

        /// <summary>
        /// Min and max each return a single PluginInitializeTelemetryModel, while
        /// GetInitializeHistory returns the whole sequence for that receiver.
        /// </summary>
        PluginInitializeTelemetryModel GetInitializeDurationMin(Guid receiverId);

        PluginInitializeTelemetryModel GetInitializeDurationMax(Guid receiverId);

        IEnumerable<PluginInitializeTelemetryModel> GetInitializeHistory(Guid receiverId);
    }
}
