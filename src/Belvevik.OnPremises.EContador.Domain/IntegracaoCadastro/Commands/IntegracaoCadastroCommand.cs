/*
 * Parameterless command for the registration integration that carries a ProempCodigo string and
 * always passes validation.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Commands
{
    public class IntegracaoCadastroCommand : Command
    {
        public IntegracaoCadastroCommand()
        {

        }

        public string ProempCodigo { get; set; }

        public override bool IsValid()
        {

            return true;
        }
    }
}
