/*
 * One log record: event level, message, optional exception and extra parameters.
 */
using System;

namespace Telvorix.AnalirLight.Contracts.Infra
{
    public class LogEntry
    {
        public LogEventType Event { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public object[] ExtraParams { get; set; }
    }
}
