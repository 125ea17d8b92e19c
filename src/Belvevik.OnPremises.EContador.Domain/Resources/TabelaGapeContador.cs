/*
 * Plain data holder pairing a numeric type with two string codes.
 */
namespace Belvevik.OnPremises.EContador.Domain.Resources
{
    public class TabelaGapeContador
    {
        public int Tipo;
        public string CodigoGap;
        public string CodigoEContador;
    }
}
