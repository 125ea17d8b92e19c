/*
 * Result of the leave check for a period: whether the period was lost, the days away and an
 * optional return date.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FeriasPosicaoAfastamentoViewModel
    {
        public bool PerdeuPeriodo { get; set; }
        public long DiasAfastados { get; set; }
        public DateTime? DataRetornoAfastamento { get; set; }
    }
}
