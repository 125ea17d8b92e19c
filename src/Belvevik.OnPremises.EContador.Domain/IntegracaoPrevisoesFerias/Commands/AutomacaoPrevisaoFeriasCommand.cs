/*
 * Parameterless command that triggers AutomacaoPrevisaoFeriasHandler; it carries no data and
 * IsValid accepts every instance.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Commands
{
    public class AutomacaoPrevisaoFeriasCommand : Command
    {
        public AutomacaoPrevisaoFeriasCommand()
        {

        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
