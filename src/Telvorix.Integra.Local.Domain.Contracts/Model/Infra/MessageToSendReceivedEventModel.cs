/*
 * Data-free signal payload; the private constructor leaves Empty as the only instance callers can
 * use.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model.Infra
{
    public sealed class MessageToSendReceivedEventModel
    {
        private MessageToSendReceivedEventModel()
        {
        }

        public static MessageToSendReceivedEventModel Empty { get; } = new MessageToSendReceivedEventModel();
    }
}
