/*
 * Sends an event request for a CRM code and CNPJ, and returns a typed response.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet
{
    public interface IApiEventosRepository
    {
        ApiEventosReponse CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiEventosRequest apiRequest);
    }
}
