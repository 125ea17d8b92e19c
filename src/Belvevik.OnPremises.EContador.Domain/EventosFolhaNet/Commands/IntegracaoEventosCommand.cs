/*
 * Defines a parameterless command that starts the payroll event integration; its validation always
 * succeeds.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.EventosFolhaNet.Commands
{
    public class IntegracaoEventosCommand : Command
    {
        public IntegracaoEventosCommand()
        {

        }

        public override bool IsValid()
        {
            return true;
        }

    }
}
