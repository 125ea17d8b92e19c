/*
 * Holds one payroll event as IIntegracaoEventosRepository returns it: code, descriptions, unit,
 * nature and type as ints, an active flag, and the integration status and command.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet
{
    public class IntegracaoEventos
    {
        public int EventoId { get; set; }
        public string EventoCodigo { get; set; }
        public string EventoDescricao { get; set; }
        public string EventoComplemento { get; set; }
        public string EventoObservacao { get; set; }
        public int EventoTipoUnidade { get; set; }
        public int EventoTipoNatureza { get; set; }
        public int EventoTipo { get; set; }
        public bool EventoAtivo { get; set; }
        public StatusIntegracao SituacaoIntegracaoId { get; set; }
        public ComandoIntegracao IntegracaoComandoId { get; set; }
    }
}
