namespace Telvorix.AnalirLight.Contracts.Infra
{
    /// <summary>
    /// Resolves a value by key, and the configuration source behind it is left to the
    /// implementation.
    /// </summary>
    public interface IConfigurationLocator
    {
        /// <summary>
        /// Give the property name and this will resolve the value of that property as configured in either 
        // web configuration system, app configuration system or file based configuration system managed by you.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetConfigValue(string key);
    }
}
