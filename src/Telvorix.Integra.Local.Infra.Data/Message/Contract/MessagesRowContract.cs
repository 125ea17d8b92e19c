/*
 * A row whose Doc property holds the message model.
 */
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessagesRowContract
    {
        public MessageModel Doc { get; set; }
    }
}
