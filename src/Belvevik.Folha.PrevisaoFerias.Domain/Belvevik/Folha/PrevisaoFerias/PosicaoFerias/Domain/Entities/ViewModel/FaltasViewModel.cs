/*
 * One absence record: a decimal quantity and the competence date it belongs to.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FaltasViewModel
    {
        public decimal Quantidade { get; set; }
        public DateTime Competencia { get; set; }
    }
}
