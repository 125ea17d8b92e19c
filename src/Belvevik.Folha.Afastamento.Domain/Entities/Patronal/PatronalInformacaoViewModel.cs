/*
 * Result of RetornarQtdDiasMes: one employee's leave-day totals for a month, split by leave type,
 * working days, proportionality mode and divisor. Its string and list properties start out empty,
 * not null, so a result that was only partly filled can still be read without null checks.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Patronal
{
    public class PatronalInformacaoViewModel
    {
        public string EmpresaCodigo { get; set; } = string.Empty;

        public string FuncionarioCodigo { get; set; } = string.Empty;

        public int TotalDiasPagarPrev { get; set; }

        public int TotalDiasPagarAtest { get; set; }

        /// <summary>
        /// DiasUteisAfastado and DiasNaoUteisAfastado have the same shape as the tuple returned by
        /// ICalendarioService.RetornarDiasUteisNaoUteis.
        /// </summary>
        public int DiasUteisAfastado { get;  set; }

        public int DiasNaoUteisAfastado { get;  set; }

        public bool AfastamentoAtestado { get;  set; }

        public bool AfastamentoPrevidenciario { get;  set; }

        public bool ProporcionalFixoTritaDias { get; set; }

        public bool ProporcionalCalendario { get; set; }

        public int Divisor { get; set; }

        public int TotalDiasAfastamentoMes { get; set; }

        public int TotalDiasAfastamentoAuxSeguro { get ; set; }

        public int TotalDiasAfastamentoSemAuxSeguro { get; set; }

        /// <summary>
        /// The list starts out empty, so callers can enumerate it right away; it only becomes null
        /// if someone assigns null to it.
        /// </summary>
        public IEnumerable<OcorrenciasViewModel> OcorrenciasProcessadas { get; set; } = new List<OcorrenciasViewModel>();

        public string EventoPrevidenciario { get; set; } = string.Empty;

        public string EventoAtestado { get; set; } = string.Empty;
    }
}
