/*
 * A bare start and end date pair for one acquisition period.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class PeriodoAquisitivoViewModel
    {
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
    }
}
