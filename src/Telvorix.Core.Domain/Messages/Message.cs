/*
 * Root message whose MessageType defaults to the runtime class name, such as DomainNotification.
 */
namespace Telvorix.Core.Domain.Messages
{
    public abstract class Message
    {
        public virtual string MessageType { get; set; }

        protected Message()
        {
            MessageType = GetType().Name;
        }
    }
}
