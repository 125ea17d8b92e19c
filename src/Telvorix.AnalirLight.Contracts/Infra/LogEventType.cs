namespace Telvorix.AnalirLight.Contracts.Infra
{
    /// <summary>
    /// This is the set of events that are used for logging. This is communicated to the implementor of ILogger interface.
    /// This will tell what events build up the total downtime.
    /// </summary>
    public enum LogEventType
    {
        /// <summary>
        /// An informational message.
        /// </summary>
        Info,
        /// <summary>
        /// A debugging message.
        /// </summary>
        Debug,
        /// <summary>
        /// An error message.
        /// </summary>
        Error = 3,
        /// <summary>
        /// A fatal message.
        /// </summary>
        Fatal = 4
    }
}
