/*
 * Sends an ApiContratosRequest for the CRM code and CNPJ given, and returns a string.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Contratos;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos
{
    public interface IApiContratosRepository
    {
        string CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiContratosRequest contratosRequest);
    }
}
