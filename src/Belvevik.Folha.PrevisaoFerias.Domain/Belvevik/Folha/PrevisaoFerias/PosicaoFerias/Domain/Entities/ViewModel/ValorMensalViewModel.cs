/*
 * Monthly values of one item for an employee in one year: twelve decimal slots numbered 01 to 12
 * plus the year as text. Ano is the only property without a default, so it is null until set,
 * unlike the inherited string codes.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class ValorMensalViewModel : ValorMensalBaseViewModel
    {
        public decimal ItemValores01 { get; set; }
        public decimal ItemValores02 { get; set; }
        public decimal ItemValores03 { get; set; }
        public decimal ItemValores04 { get; set; }
        public decimal ItemValores05 { get; set; }
        public decimal ItemValores06 { get; set; }
        public decimal ItemValores07 { get; set; }
        public decimal ItemValores08 { get; set; }
        public decimal ItemValores09 { get; set; }
        public decimal ItemValores10 { get; set; }
        public decimal ItemValores11 { get; set; }
        public decimal ItemValores12 { get; set; }
        public string Ano { get; set; }
    }
}
