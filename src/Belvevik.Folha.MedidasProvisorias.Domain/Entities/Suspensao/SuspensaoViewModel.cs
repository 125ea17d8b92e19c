/*
 * Result of a suspension query: whether the acquisition period has a suspension, the vacation avo
 * count, and the recomputed period bounds. The avo count starts at 12 through TOTALAVOS, and the
 * bounds stay DateTime.MinValue until they are set.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using System;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao
{
    public class SuspensaoViewModel
    {
        private const int TOTALAVOS = 12;

        public bool PossuiSuspensaoNoPeriodoAquisitivo { get; set; }
        public int TotalAvosFerias { get; set; } = TOTALAVOS;
        public DateTime NovoInicioPeriodoAquisitivo { get; set; } = DateTime.MinValue;
        public DateTime NovoFimPeriodoAquisitivo { get; set; } = DateTime.MinValue;
    }
}
