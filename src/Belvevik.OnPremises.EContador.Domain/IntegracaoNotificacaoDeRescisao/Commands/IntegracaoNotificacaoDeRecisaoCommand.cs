/*
 * Parameterless command that carries no payload and only triggers the notificação de rescisão
 * import; IsValid always returns true, so every instance passes validation.
 */
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Resources;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoNotificacaoDeRescisao.Commands
{
    public class IntegracaoNotificacaoDeRecisaoCommand : Command
    {
        public IntegracaoNotificacaoDeRecisaoCommand()
        {
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
