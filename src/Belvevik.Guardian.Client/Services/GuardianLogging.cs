/*
 * Writes Guardian log entries to a JSON file through Serilog and echoes every entry to the console
 * in interactive sessions. Each public method maps to one private level; Write drops entries below
 * the configured Log:Level, then converts the level to a Serilog event level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Guardian.Contracts.Interfaces.Configs;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Belvevik.Guardian.Client.Services
{
    /// <summary>
    /// Log do Guardian em arquivo (JSON, um por dia, 31 dias), filtrado por Log:Level
    /// </summary>
    public class GuardianLogging : IGuardianLogging
    {
        private readonly ILogger _logger;
        private readonly int _level;

        public GuardianLogging(IGuardianLoggingConfig config)
        {
            _level = config.GetLevel();
            // Files are capped at 4 MiB and roll by day or size; Serilog's minimum is Debug so the
            // only level filter is the one in Write.
            _logger = new LoggerConfiguration()
                .WriteTo.File(new JsonFormatter(), config.GetLog(), fileSizeLimitBytes: 4194304,
                    rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, retainedFileCountLimit: 31)
                .MinimumLevel.Debug()
                .CreateLogger();
        }

        public void Debug(string caller, string message) => Write(LogLevel.Message, caller, message);

        /// <summary>
        /// Info and Success share the lowest level, Dependency, and become Debug events, while
        /// Debug writes at Message level and appears as Information.
        /// </summary>
        public void Info(string caller, string message) => Write(LogLevel.Dependency, caller, message);

        public void Success(string caller, string message) => Write(LogLevel.Dependency, caller, message);

        public void Warning(string caller, string message) => Write(LogLevel.Warnings, caller, message);

        public void TrackException(string caller, Exception exception) => Write(LogLevel.Exception, caller, exception.Message, exception);

        public void TrackException(string caller, string message) => Write(LogLevel.Exception, caller, message);

        public void TrackException(string caller, string message, Exception exception) => Write(LogLevel.Exception, caller, message, exception);

        public void TrackException(string caller, string message, Exception exception, Dictionary<string, string> details)
        {
            // Details follow the message joined by commas, e.g. message falha with id=7 gives
            // "falha,id: 7".
            var text = details == null ? message : string.Join(",", new[] { message }.Concat(details.Select(d => d.Key + ": " + d.Value)));
            Write(LogLevel.Exception, caller, text, exception);
        }

        private void Write(LogLevel level, string caller, string message, Exception exception = null)
        {
            if (Environment.UserInteractive)
            {
                Console.WriteLine($"{level}: {caller} - {message}");
            }

            // Example: the default level 6 keeps only exceptions, 4 adds warnings, and 1 writes
            // everything; the console echo above happens regardless.
            if (_level > (int)level)
                return;

            var eventLevel = level == LogLevel.Exception ? LogEventLevel.Error
                : level == LogLevel.Warnings ? LogEventLevel.Warning
                : level == LogLevel.Message ? LogEventLevel.Information : LogEventLevel.Debug;
            _logger.Write(eventLevel, exception, "{caller}-{message}", caller, message);
        }

        private enum LogLevel
        {
            Dependency = 1,
            Message = 2,
            Warnings = 4,
            Exception = 6
        }
    }
}
