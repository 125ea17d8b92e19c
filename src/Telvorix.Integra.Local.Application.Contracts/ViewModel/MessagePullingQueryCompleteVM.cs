/*
 * Pairs a pulling query with its config, which holds the endpoints, JWT options, NumeroCol and a
 * cancellation token.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessagePullingQueryCompleteVM
    {
        public MessagePullingQueryVM Data { get; set; }

        public MessagePullingQueryConfigVM Config { get; set; }
    }
}
