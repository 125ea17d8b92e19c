/*
 * Sends log calls to a Serilog JSON file and, in interactive sessions, to a coloured console line.
 * Each public method maps its call to a TelemetryLogLevel and passes it to Write, which prints to
 * the console first and then writes to the file only if the configured threshold allows that
 * level. Exception methods first go through the private TrackException, which writes an error
 * entry with the details flattened into one string. Their later Write call only reaches the
 * console, because the switch has no Exception case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Serilog;
using Serilog.Formatting.Json;

namespace Belvevik.OnPremises.EContador.Infra.Logger
{
    public class Logging : ILogging
    {
        private readonly TelemetryClient _telemetry;
        private readonly ILogger _logger;

        /// <summary>
        /// A call is kept only when its level is at least this number. For example, 4 keeps
        /// Warnings (4) and Exception (6) but drops Dependency (1) and Message (2), and 9 drops
        /// them all.
        /// </summary>
        private readonly int _TelemetryLogLevel;
        private readonly string _dirLog;

        public Logging(IConfigBuilder configBuilder)
        {
            var instrumentationKey = configBuilder.GetInstrumentationKey();
            // A null key becomes an empty string before it is assigned.
            _telemetry = new TelemetryClient { InstrumentationKey = instrumentationKey ?? string.Empty };
            _TelemetryLogLevel = configBuilder.GetLevel();
            _dirLog = configBuilder.GetLogPath();
            // The file rolls daily and at 4194304 bytes (4 × 1024 × 1024), keeping up to 31 files.
            // The sink's minimum is Debug, so level filtering is done by _TelemetryLogLevel in
            // this class instead.
            _logger = new LoggerConfiguration()
                .WriteTo.File(
                    new JsonFormatter(),
                    configBuilder.GetLog(),
                    fileSizeLimitBytes: 4194304,
                    rollingInterval: Serilog.RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31) //logs dos ultimos 31 dias
                .MinimumLevel.Debug()
                .CreateLogger();
        }

        public string DirLog => _dirLog;

        public void Debug(string caller, string message)
        {
            // Debug maps to Message, which Write logs at Information, while Info and Success map
            // to Dependency, logged at Debug.
            Write(TelemetryLogLevel.Message, caller, message, ConsoleColor.White);
        }

        public void Info(string caller, string message)
        {
            Write(TelemetryLogLevel.Dependency, caller, message, ConsoleColor.White);
        }

        public void Success(string caller, string message)
        {
            Write(TelemetryLogLevel.Dependency, caller, message, ConsoleColor.Green);
        }

        public void TrackException(string caller, Exception exception)
        {
            TrackException(exception, new Dictionary<string, string> { { "caller", caller }, });
            // Joining the exception with the caller uses its ToString text.
            Write(TelemetryLogLevel.Exception, caller, string.Join(",", caller, exception), ConsoleColor.Red);
        }

        public void TrackException(string caller, string message)
        {
            TrackException(new Exception(message), new Dictionary<string, string>
            {
                { "caller", caller },
            });

            Write(TelemetryLogLevel.Exception, caller, string.Join(",", caller, message), ConsoleColor.Red);
        }

        public void TrackException(string caller, string message, Exception exception)
        {
            TrackException(exception, new Dictionary<string, string>
            {
                { "caller", caller },
                { "message", message },
            });

            Write(TelemetryLogLevel.Exception, caller, string.Join(",", caller, message, exception), ConsoleColor.Red);
        }

        public void TrackException(string caller, string message, Exception exception, Dictionary<string, string> details)
        {
            // A null dictionary is replaced by one with the lowercase keys "caller" and "message".
            if (details == null)
            {
                details = new Dictionary<string, string>
                {
                    { "caller", caller },
                    { "message", message },
                };
            }

            // These keys are capitalized, so a default case-sensitive dictionary ends up holding
            // both "caller" and "Caller" entries. A supplied dictionary gets these entries added
            // to it directly.
            if (!details.ContainsKey("Caller")) details.Add("Caller", caller);

            if (!details.ContainsKey("Message")) details.Add("Message", message);

            TrackException(exception, details);
            Write(TelemetryLogLevel.Exception, caller, message, ConsoleColor.Red);
        }

        public void Warning(string caller, string message)
        {
            Write(TelemetryLogLevel.Warnings, caller, message, ConsoleColor.Green);
        }

        private void TrackException(Exception exception, Dictionary<string, string> details)
        {
            // Each pair becomes "key: value", and the pairs are joined with commas, for example
            // "caller: Sync,message: failed".
            if (_TelemetryLogLevel <= (int)TelemetryLogLevel.Exception)
                _logger.Error(exception, "{details}", string.Join(",", details.Select(k => k.Key + ": " + k.Value).ToArray()));
        }

        private void Write(TelemetryLogLevel type, string caller, string message, ConsoleColor? foregroundColor)
        {
            // The console line is printed before the threshold check, so it appears even for
            // levels that are filtered out of the file.
            if (Environment.UserInteractive && foregroundColor.HasValue)
            {
                Console.ForegroundColor = foregroundColor.Value;
                Console.WriteLine($"{type}: {caller} - {message}");
                Console.ResetColor();
            }

            // With a threshold of 2, a Dependency call (1) returns here, while a Message call (2)
            // goes on to the switch.
            if (_TelemetryLogLevel > (int)type)
                return;

            switch (type)
            {
                case TelemetryLogLevel.Dependency:
                    _logger.Debug("{caller}-{message}", caller, message);
                    break;

                case TelemetryLogLevel.Message:
                    _logger.Information("{caller}-{message}", caller, message);
                    break;

                case TelemetryLogLevel.Warnings:
                    _logger.Warning("{caller}-{message}", caller, message);
                    break;
            }
        }
    }

    /// <summary>
    /// Only the order of these numbers matters, because they are compared against the configured
    /// threshold.
    /// </summary>
    internal enum TelemetryLogLevel
    {
        Dependency = 1,
        Message = 2,
        Warnings = 4,
        Exception = 6,
        None = 9
    }
}
