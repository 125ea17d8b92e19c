/*
 * Computed state of one acquisition period in the vacation position: its bounds, entitled days,
 * absences, rest and bonus days, lost and settled days, remaining balance, status, concession and
 * scheduled dates, leave effects and a month count in Avos. ISaldoAppServiceHandler.RetornarSaldo
 * takes entitled, lost, rest and bonus days, matching the numeric fields kept here.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FeriasPosicaoPeriodoViewModel
    {
        public DateTime PeriodoAquisitivoInicio { get; set; }
        public DateTime PeriodoAquisitivoFim { get; set; }
        public double DiasDireito { get; set; }
        public double Faltas { get; set; }
        public double DiasDescanso { get; set; }
        public double DiasAbono { get; set; }
        public double DiasPerdido { get; set; }
        public double Saldo { get; set; }
        public double DiasQuitado { get; set; }
        public SituacaoFerias Situacao { get; set; }
        /// <summary>
        /// Text counterparts kept apart from the numeric DiasDescanso and DiasAbono fields.
        /// </summary>
        public string DiasDeFerias { get; set; } = string.Empty;
        public string DiasDeAbono { get; set; } = string.Empty;
        public DateTime DataConcessao { get; set; }
        public long DiasAfastados { get; set; }
        public bool PerdeuPeriodo { get; set; }
        public bool PossuiFerias { get; set; }
        public bool AdicionarFerias { get; set; }
        public int Avos { get; set; }
        public DateTime DataProgramada { get; set; }
        public DateTime? DataRetornoAfastamento { get; set; }
    }
}
