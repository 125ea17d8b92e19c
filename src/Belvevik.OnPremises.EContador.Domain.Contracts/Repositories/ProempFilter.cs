/*
 * Keeps the single string passed to its constructor in a private field.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public class PorProempFilter
    {
        private string v;

        public PorProempFilter(string v)
        {
            this.v = v;
        }
    }
}
