/*
 * Counter-only holder with no logic; all six totals start at zero and are independent of each
 * other, so any sum or split between them is the caller's job.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Patronal
{
    public class AfastamentoFuncionarioViewModel
    {
        public int DiasAfastamentoMes { get; set; } = 0;
        public int DiasAfastamentoAnterior { get; set; } = 0;
        public int TotalDiasAfastamento { get; set; } = 0;
        public int TotalDiasMes { get; set; } = 0;
        public int TotalDiasUteis { get; set; } = 0;
        public int TotalDiasNaoUteis { get; set; } = 0;

    }
}
