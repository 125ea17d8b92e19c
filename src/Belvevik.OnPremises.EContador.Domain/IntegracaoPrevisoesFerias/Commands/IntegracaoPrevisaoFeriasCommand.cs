/*
 * Parameterless, data-free trigger for IntegracaoPrevisaoFeriasHandler, which sends vacation
 * forecasts to the API; IsValid always returns true.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Commands
{
    public class IntegracaoPrevisaoFeriasCommand : Command
    {
        public IntegracaoPrevisaoFeriasCommand()
        {            
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
