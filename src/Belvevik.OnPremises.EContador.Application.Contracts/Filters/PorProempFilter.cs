/*
 * Holds one Proemp code, given to the constructor and kept in a settable ProempCodigo property.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.Filters
{
    public class PorProempFilter
    {
        public PorProempFilter(string proempCodigo)
        {
            ProempCodigo = proempCodigo;
        }

        public string ProempCodigo { get; set; }
    }
}
