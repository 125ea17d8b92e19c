/*
 * Mutable holder of day counters and flags with no logic of its own: counters start at zero and
 * flags at false, and nothing here ties TotalDiasAfastamento to DiasAfastamento plus
 * DiasAfastamentoAnterior, so callers must set it themselves.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Patronal
{
    public class AfastamentoCompetenciaViewModel
    {
        public int DiasAfastamento { get; set; } = 0;
        public int DiasAfastamentoAnterior { get; set; } = 0;
        public int TotalDiasAfastamento { get; set; } = 0;
        public bool AcidenteTabalho { get; set; } = false;
        public bool PossueAfastamento { get; set; } = false;
        public bool OcorrenciaUnica { get; set; } = false;
        public int DiasUteis { get; set; } = 0;
        public int DiasNaoUteis { get; set; } = 0;
        public bool BeneficicoConcedido { get; set; } = false;

    }
}
