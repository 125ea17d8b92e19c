/*
 * Defines a parameterless command that starts the vacation-schedule integration; its validation
 * always succeeds.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.AgendamentoFerias.Commands
{
    public class IntegracaoFeriasCommand : Command
    {
        public IntegracaoFeriasCommand()
        {
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
