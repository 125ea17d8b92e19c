/*
 * Declares one mapping, from a single IntegracaoEventos entity to the ApiEventosRequest view
 * model.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet;


namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.EventosFolhaNet
{
    public interface IEventoRequest
    {
        ApiEventosRequest ConverterEntidade(IntegracaoEventos model);
    }
}
