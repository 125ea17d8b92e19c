/*
 * Reads a setting from the application's appSettings; a missing key returns null.
 */
using System.Configuration;
using Telvorix.AnalirLight.Contracts.Infra;

namespace Telvorix.AnalirLight.Core.Infra
{
    public class ConfigurationLocator : IConfigurationLocator
    {
        public string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
