/*
 * A command with no payload that starts document integration; IsValid accepts every instance
 * because it has nothing to check.
 */
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoDocumento.Commands
{
    public class IntegracaoDocumentoCommand : Command
    {
        public IntegracaoDocumentoCommand() { }

        public override bool IsValid()
        {
            return true;
        }
    }
}
