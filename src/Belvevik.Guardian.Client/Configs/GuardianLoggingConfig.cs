/*
 * Reads Guardian log settings through the lookup function supplied at construction, with defaults
 * for the file name and level.
 */
using System;
using System.IO;
using Belvevik.Guardian.Contracts.Interfaces.Configs;

namespace Belvevik.Guardian.Client.Configs
{
    /// <summary>
    /// Configurações do log (Log:Path, Log:Name, Log:Level) lidas das configurações do programa
    /// </summary>
    public class GuardianLoggingConfig : IGuardianLoggingConfig
    {
        private readonly Func<string, string> _config;

        public GuardianLoggingConfig(Func<string, string> config)
        {
            _config = config;
        }

        public string GetByName(string name) => _config(name);

        public string GetLogPath() => GetByName("Log:Path");

        public string GetLog()
        {
            var name = GetByName("Log:Name");
            // A missing Log:Path gives a relative path; for example Log:Path C:\app with no
            // Log:Name resolves to C:\app\logs\guardian.log.
            return Path.Combine(GetLogPath() ?? string.Empty, "logs", string.IsNullOrEmpty(name) ? "guardian.log" : name);
        }

        /// <summary>
        /// Missing or non-numeric values fall back to the given default.
        /// </summary>
        public int TryParse(string name, int defaults) => int.TryParse(GetByName(name), out var value) ? value : defaults;

        public int GetLevel() => TryParse("Log:Level", 6);
    }
}
