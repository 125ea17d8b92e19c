/*
 * Copies an IntegracaoEventos into an ApiEventosRequest field by field and returns null for a null
 * model.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet;

namespace Belvevik.OnPremises.EContador.Domain.Resources.EventosFolhaNet
{
    public class EventoRequest : IEventoRequest
    {
        public ApiEventosRequest ConverterEntidade(IntegracaoEventos model)
        {
            if (model == null)
                return null;

            // EventoCodigo fills both Codigo and ExternoId, and TipoConfiguracao is always the
            // fixed value "FT", whatever the model holds.
            return new ApiEventosRequest
            {
                Ativo = model.EventoAtivo,
                Codigo = model.EventoCodigo,
                Complemento = model.EventoComplemento,
                ExternoId = model.EventoCodigo,
                Nome = model.EventoDescricao,
                Observacao = model.EventoObservacao,
                TipoConfiguracao = "FT",
                TipoEvento = model.EventoTipo,
                TipoNatureza = model.EventoTipoNatureza,
                TipoUnidade = model.EventoTipoUnidade,
            };
        }
    }
}
