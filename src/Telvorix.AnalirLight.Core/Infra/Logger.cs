/*
 * Sends log entries to log4net under a logger named for type T, choosing the level from the
 * entry's event kind; the extension methods build those entries.
 */
using System;
using log4net;
using Telvorix.AnalirLight.Contracts.Infra;

namespace Telvorix.AnalirLight.Core.Infra
{
    /// <summary>
    /// ILogger on log4net, named after the class that logs.
    /// </summary>
    public class Logger<T> : ILogger
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(T));

        public void Log(LogEntry entry)
        {
            switch (entry.Event)
            {
                case LogEventType.Debug: _log.Debug(entry.Message, entry.Exception); break;
                case LogEventType.Error: _log.Error(entry.Message, entry.Exception); break;
                case LogEventType.Fatal: _log.Fatal(entry.Message, entry.Exception); break;
                // Any event kind other than Debug, Error or Fatal, Info included, logs at Info
                // level.
                default: _log.Info(entry.Message, entry.Exception); break;
            }
        }
    }

    public static class LoggerExtensions
    {
        public static void Info(this ILogger logger, string message)
        {
            logger.Log(new LogEntry { Event = LogEventType.Info, Message = message });
        }

        public static void Error(this ILogger logger, Exception exception)
        {
            // The exception's message becomes the log text and the exception goes along for its
            // stack trace; a null exception throws on reading Message.
            logger.Error(exception.Message, exception);
        }

        public static void Error(this ILogger logger, string message, Exception exception)
        {
            logger.Log(new LogEntry { Event = LogEventType.Error, Message = message, Exception = exception });
        }
    }
}
