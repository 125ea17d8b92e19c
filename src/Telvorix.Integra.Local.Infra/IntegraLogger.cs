/*
 * Appends one timestamped line per call to a text file named after the running process and the
 * day, through one shared instance. Every level method funnels into Write, which builds the path
 * and the line from a single clock reading. Write serializes appends under a static lock and drops
 * I/O and permission failures, so logging never stops the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Log dos serviços do Integra: um arquivo por processo e por dia em C:\log
    /// (soltalin.integra.local.{processo}.{yyyy-MM-dd}.txt), enviados depois ao blob pelo IntegraLogFileRepository.
    /// Fora do Windows a pasta é C:/log, relativa, a mesma que MONO_IOMAP dá ao C:\log do IntegraLogFileRepository.
    /// </summary>
    public class IntegraLogger : IIntegraLogger
    {
        private static readonly string LogPath = @"C:\log".Replace('\\', Path.DirectorySeparatorChar);
        private const string ProcessPrefix = "Telvorix.Integra.Local.";
        private static readonly object _lock = new object();

        public static IntegraLogger Instance { get; } = new IntegraLogger();

        private readonly string _name;

        /// <summary>
        /// The constructor runs once, for Instance, so the file name part is fixed for the life of
        /// the process.
        /// </summary>
        private IntegraLogger()
        {
            var processName = Process.GetCurrentProcess().ProcessName;
            // The prefix test ignores case. For example, a process named
            // Telvorix.Integra.Local.Api becomes "api", which gives
            // soltalin.integra.local.api.{yyyy-MM-dd}.txt.
            if (processName.StartsWith(ProcessPrefix, StringComparison.OrdinalIgnoreCase))
                processName = processName.Substring(ProcessPrefix.Length);
            _name = processName.ToLowerInvariant();
        }

        public void Debug(string caller, string message) => Write("DEBUG", caller, message);

        public void Success(string caller, string message) => Write("SUCCESS", caller, message);

        /// <summary>
        /// A null exception makes the message empty, not an error.
        /// </summary>
        public void Error(string caller, Exception exception) => Write("ERROR", caller, exception?.ToString());

        public void Error(string caller, string message) => Write("ERROR", caller, message);

        public void Error(string caller, string message, Exception exception) => Write("ERROR", caller, message + Environment.NewLine + exception);

        public void Warning(string caller, string message) => Write("WARNING", caller, message);

        public void Info(string caller, string message) => Write("INFO", caller, message);

        private void Write(string level, string caller, string message)
        {
            // The same reading names the file and stamps the line, so a line written at midnight
            // lands in the file for its own date.
            var now = DateTime.Now;
            var file = Path.Combine(LogPath, $"soltalin.integra.local.{_name}.{now:yyyy-MM-dd}.txt");
            var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {caller}: {message}{Environment.NewLine}";

            lock (_lock)
            {
                try
                {
                    // The folder is created again on each write, so logging resumes if the folder
                    // is deleted while the service runs.
                    Directory.CreateDirectory(LogPath);
                    File.AppendAllText(file, line);
                }
                catch (IOException)
                {
                    // o log não interrompe o serviço
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
