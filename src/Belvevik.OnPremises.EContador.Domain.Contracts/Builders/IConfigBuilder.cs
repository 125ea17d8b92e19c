/*
 * Contract for configuration reads: named and encrypted values, log path and level,
 * instrumentation key, and integers with a fallback default.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Builders
{
    public interface IConfigBuilder
    {
        string GetByName(string name);
        string GetLogPath();
        string GetLog();
        string GetInstrumentationKey();
        int TryParse(string name, int defaults);
        int GetLevel();
        string GetConfigCriptografado(string name);
    }
}
