/*
 * Holds the two proportionality flags and the last day used when calculating proportional amounts.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Patronal
{
    public class ProporcionalidadeViewModel
    {
        public bool ProporcionalCalendario { get; set; }

        public bool ProporcionalFixoTritaDias { get; set; }

        public int UltimoDiasProporcionalidade { get; set; }
    }
}
