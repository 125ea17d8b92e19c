/*
 * Adds or removes a company through the remote API for a CRM code and CNPJ, returning a string.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiEmpresasRepository
    {
        string AddApiEmpresas(string codigoCrm, string cnpj, ApiEmpresasRequest objEmpresa);
        string RemoveApiEmpresas(string codigoCrm, string cnpj, ApiEmpresasRequest objEmpresa);
    }
}
