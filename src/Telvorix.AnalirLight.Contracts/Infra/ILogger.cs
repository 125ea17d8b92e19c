namespace Telvorix.AnalirLight.Contracts.Infra
{
    /// <summary>
    /// This is the interface for the logging library used to log error, fatal, info and debug.
    /// This interface isolates the contracts modules from external dependencies
    ///  on external libraries to capture the down time and business process performance.
    /// Our policy is to log an error message along with the exception message and stack trace.
    /// The methods in the interface takes instance of LogEntry business object which is self explanatory.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// This method logs information about the exceptions.
        /// </summary>
        /// <param name="entry"></param>
        void Log(LogEntry entry);
    }
}
