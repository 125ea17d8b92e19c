/*
 * Exposes GetConfigCriptografado, the single lookup ConfigurationCryptography implements.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography.Interfaces
{
    public interface IConfigurationCryptography
    {
        string GetConfigCriptografado(string name);
    }
}
