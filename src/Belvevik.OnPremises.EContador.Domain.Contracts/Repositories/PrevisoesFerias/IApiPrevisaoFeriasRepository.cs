/*
 * Sends a vacation-forecast request for a CRM code and CNPJ, and returns a string.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias
{
    public interface IApiPrevisaoFeriasRepository
    {
        string SalvarOuAtualizarProvisaoDeFerias(string codigoCrm, string cnpj, ApiPrevisaoFeriasRequest apiRequest);
    }
}
