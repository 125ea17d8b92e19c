namespace Belvevik.OnPremises.EContador.Domain.Resources
{
    public struct TabelaGapeContador
    {
        public int Tipo;
        public string CodigoGap;
        public string CodigoEContador;
    }
}
