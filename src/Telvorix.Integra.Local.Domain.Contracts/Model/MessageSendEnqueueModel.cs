/*
 * Wraps one message to place on the send queue.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageSendEnqueueModel
    {
        public MessageModel Message { get; set; }
    }
}
