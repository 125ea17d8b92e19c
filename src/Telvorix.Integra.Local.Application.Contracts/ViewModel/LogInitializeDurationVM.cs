/*
 * Records which receiver, plugin and grouper began an initialization, and its start time, for
 * duration logging.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class LogInitializeDurationVM
    {
        public Guid ReceiverId { get; set; }
        public string Plugin { get; set; }
        public string Grouper { get; set; }
        public DateTime StartDateTime { get; set; }
    }
}
