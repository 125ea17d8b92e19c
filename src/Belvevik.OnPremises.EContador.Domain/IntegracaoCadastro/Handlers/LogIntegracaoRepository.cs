/*
 * Holds one object, passed to its constructor, in a private field.
 */
namespace Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Handlers
{
    internal class LogIntegracaoRepository
    {
        private object cm;

        public LogIntegracaoRepository(object cm)
        {
            this.cm = cm;
        }
    }
}
