/*
 * A command with no payload that starts contract integration; IsValid accepts every instance
 * because it has nothing to check.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoContrato.Commands
{
    public class IntegracaoContratosCommand : Command
    {
        public IntegracaoContratosCommand() { }

        public override bool IsValid()
        {
            return true;
        }
    }
}
