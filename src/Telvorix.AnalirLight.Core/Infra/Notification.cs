using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.UI;

namespace Telvorix.AnalirLight.Core.Infra
{
    /// <summary>
    /// Hands a message known only as IEventMessage to the bus under its own type.
    /// </summary>
    public class Notification : INotification
    {
        private readonly IEventBus _eventBus;

        public Notification(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        public void Handle(IEventMessage eventMessage)
        {
            typeof(IEventBus).GetMethod(nameof(IEventBus.Publish))
                .MakeGenericMethod(eventMessage.GetType())
                .Invoke(_eventBus, new object[] { eventMessage });
        }
    }
}
