/*
 * Flat mutable record of leave-day counts, dates, event codes and payment flags, with no methods,
 * so outside code fills and reads every field. Integer and boolean fields start at zero or false
 * whether or not they have an initializer, the two event strings start empty, and ValorAuxilio
 * starts at zero.
 */
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias
{
    public class OcorrenciasViewModel
    {
        /// <summary>
        /// DIAS DE AFASTAMENTO. PERIODO ANALISADO DO ACOMPANHAMENTO.
        /// </summary>
        public int DiasAfastamentoDentroPeriodo { get; set; }
        /// <summary>
        /// DIAS DE AFASTAMENTO. DATA ANTERIOR A PERIODO ANALISADO DO ACOMPANHAMENTO.
        /// </summary>
        public int DiasAfastamentoAnteriorPeriodo { get; set; } = 0;
        /// <summary>
        /// Left unset it is DateTime.MinValue, which readers can test to tell an absent return date
        /// from a real one.
        /// </summary>
        public DateTime DataRetornoUltimoAfastamento { get; set; }
        public bool PossuiOcorrenciaSemDataFim { get; set; }
        /// <summary>
        /// Not computed here from the within-period and before-period counts; callers must keep it
        /// consistent themselves.
        /// </summary>
        public int DiasAfastamentoTotal { get; set; }
        public int DiasAfastamentoAteMesAnterior { get; set; }
        public string EventoPrevidenciario { get; set; } = string.Empty;
        public string EventoAtestado { get; set; } = string.Empty;
        public bool AcidenteTrabalho { get; set; } = false;
        public bool OcorrenciaUnica { get; set; }
        public int DiasAfastadoCompetencia { get; set; }
        public bool FuncionarioDeslidadoMes { get; set; }
        public int DesligamentoDia { get; set; }
        public decimal ValorAuxilio { get; set; } = 0;
        public int DiasUteisAfastamento { get; set; }
        public int DiasNaoUteisAfastamento { get; set; }
        public int DiasAuxSeguro { get; set; } = 0;
        public int DiasSemAuxSeguro { get; set; } = 0;
        public int UltimoDiaProporcionalidade { get; set; } = 0;
        public bool PossueAfastamento { get; set; } = false;
        public bool BeneficicoConcedido { get; set; } = false;
        public bool ProporcionalFixoTritaDias { get; set; }
        public bool ProporcionalCalendario { get; set; } = false;
        public int DiasaPagar { get; set; } = 0;
    }
}
