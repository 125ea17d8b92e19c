namespace Telvorix.AnalirLight.Contracts
{
    /// <summary>
    /// Marker of the messages carried by IEventBus; each one tells its EventType.
    /// </summary>
    public interface IEventMessage
    {
        EventType EventType { get; }
    }
}
