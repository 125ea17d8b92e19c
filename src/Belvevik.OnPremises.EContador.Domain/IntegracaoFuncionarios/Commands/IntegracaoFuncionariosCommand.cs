/*
 * Parameterless trigger for the employee integration run, and IsValid accepts every instance.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoFuncionarios.Commands
{
    public class IntegracaoFuncionariosCommand : Command
    {
        public IntegracaoFuncionariosCommand() { }

        public override bool IsValid()
        {
            return true;
        }
    }
}
