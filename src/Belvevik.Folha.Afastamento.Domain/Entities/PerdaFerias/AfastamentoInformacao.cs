/*
 * Carries per-employee results keyed by EmpresaCodigo and FuncionarioCodigo, with no logic of its
 * own. Only ValorAuxilio has an explicit default: the two strings stay null and the two DateTime
 * values stay DateTime.MinValue until a caller assigns them.
 */
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias
{
    public class AfastamentoInformacao
    {
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        public DateTime PeriodoAquisitivoNovaData { get; set; }
        /// <summary>
        /// Stored as long, unlike the int day counts in the other models, so assigning it to an int
        /// needs an explicit cast.
        /// </summary>
        public long TotalDiasAfastamendoPeriodo { get; set; }
        public bool PerdeuPeriodoFerias { get; set; }
        public DateTime DataRetornoUltimoAfastamento { get; set; }
        public bool PossuiOcorrenciaSemDataFim { get; set; }
        /// <summary>
        /// AVOS ADQUIRIDOS DURANTE O ACIDENTE DE TRABALHO.
        /// </summary>
        public int AvosAcidenteTrabalho { get; set; }
        /// <summary>
        /// AVOS ADQUIRIDOS DURANTE A DOENÇA.
        /// </summary>
        public int AvosDoenca { get; set; }
        public decimal ValorAuxilio { get; set; } = 0;
    }
}
