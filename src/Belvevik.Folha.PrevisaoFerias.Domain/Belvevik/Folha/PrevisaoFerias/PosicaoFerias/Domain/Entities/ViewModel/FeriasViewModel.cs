/*
 * One vacation record for an employee's acquisition period: period bounds, collective-vacation
 * entitlement, doubled vacation and bonus days, absences, balance, vacation days and the days left
 * after absence deductions. It also carries its kind, normal or collective, and a numeric
 * identifier.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FeriasViewModel : FeriasBaseViewModel
    {
        public DateTime PeriodoAquisitivoInicio { get; set; }
        public DateTime PeriodoAquisitivoFim { get; set; }
        public double DiaDireitoFeriasColetivas { get; set; }
        public double DiasFeriasDobro { get; set; }
        public double DiasAbonoDobro { get; set; }
        public double Faltas { get; set; }
        public double SaldoDias { get; set; }
        public double FeriasDias { get; set; }
        public double FeriasDiasDescontadasFaltas { get; set; }
        public double AbonoDiasDescontadosFaltas { get; set; }
        public TipoFerias TipoFerias { get; set; }
        public int IdentificadorFerias { get; set; }
        /// <summary>
        /// Each of these three Total fields pairs with a per-record field of the same stem above.
        /// </summary>
        public double FeriasDiasDescontadasFaltasTotal { get; set; }
        public double AbonoDiasDescontadosFaltasTotal { get; set; }
        public double DiasAbonoDobroTotal { get; set; }
    }
}
