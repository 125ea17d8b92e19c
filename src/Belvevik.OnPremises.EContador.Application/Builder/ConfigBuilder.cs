/*
 * Reads settings through a lookup delegate given at construction, adding fallbacks for the logging
 * settings. GetByName is the one path to the delegate. TryName and TryParse turn missing, empty,
 * unparsable or throwing lookups into defaults, and encrypted values go to the cryptography
 * service instead of the delegate.
 */
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography.Interfaces;

namespace Belvevik.OnPremises.EContador.Application.Builder
{
    public class ConfigBuilder : IConfigBuilder
    {
        private readonly Func<string, string> _getConfiguration;
        private readonly IConfigurationCryptography _configurationCryptography;

        public ConfigBuilder(Func<string, string> getConfiguration, IConfigurationCryptography configurationCryptography)
        {
            _getConfiguration = getConfiguration;
            _configurationCryptography = configurationCryptography;
        }

        public string GetByName(string name)
        {
            return _getConfiguration(name);
        }

        public string GetInstrumentationKey()
        {
            try
            {
                return TryName("Log:InstrumentationKey", string.Empty);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public int GetLevel()
        {
            try
            {
                // A missing or non-numeric "Log:Level" gives 6, so "3" gives 3 and "abc" gives 6.
                // The value 9 is returned only when the lookup itself throws.
                return TryParse(GetByName("Log:Level"), 6);
            }
            catch (Exception)
            {
                return 9;
            }
        }

        public string GetLog()
        {
            // Not guarded like the name lookup below, so an exception from the delegate escapes
            // GetLog.
            var path = GetLogPath();

            var name = TryName("Log:Name", "belvevik.log");

            try
            {
                // With "Log:Path" set to C:\app and no "Log:Name", this gives
                // C:\app\logs\belvevik.log.
                return $"{path}\\logs\\{name}";
            }
            catch (Exception)
            {
                return $"{path}\\logs\\{name}";
            }
        }

        public string GetLogPath()
        {
            return GetByName("Log:Path");
        }

        public int TryParse(string name, int defaults)
        {
            int numero;
            if (int.TryParse(name, out numero))
                return numero;

            return defaults;
        }

        /// <summary>
        /// Returns template when the value is null or empty or the lookup throws; a whitespace-only
        /// value is returned as is.
        /// </summary>
        private string TryName(string name, string template)
        {
            try
            {
                var value = GetByName(name);
                if (string.IsNullOrEmpty(value))
                {
                    return template;
                }

                return value;
            }
            catch (Exception)
            {
                return template;
            }
        }

        public string GetConfigCriptografado(string name)
        {
            return _configurationCryptography.GetConfigCriptografado(name);
        }
    }
}
