/*
 * Adds or removes a user through the remote API for a CRM code and CNPJ, returning a string.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiUsuarioRepository
    {
        string AddApiUsuario(string codigoCrm, string cnpj, ApiUsuarioRequest objUsuario);
        string RemoveApiUsuario(string codigoCrm, string cnpj, ApiUsuarioRequest objUsuario);
    }
}
