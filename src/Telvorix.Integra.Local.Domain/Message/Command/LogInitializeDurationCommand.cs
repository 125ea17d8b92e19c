/*
 * Immutable bus command whose constructor-set values LogInitializeDurationHandler forwards
 * unchanged to IReceiverProcessingRepository.LogInitializeDuration. MessageCommand supplies its
 * rule-free validation.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class LogInitializeDurationCommand : MessageCommand
    {
        public LogInitializeDurationCommand(Guid receiverId, string plugin, string grouper, DateTime startDateTime)
        {
            ReceiverId = receiverId;
            Plugin = plugin;
            Grouper = grouper;
            StartDateTime = startDateTime;
        }

        public Guid ReceiverId { get; }

        public string Plugin { get; }

        public string Grouper { get; }

        public DateTime StartDateTime { get; }
    }
}
