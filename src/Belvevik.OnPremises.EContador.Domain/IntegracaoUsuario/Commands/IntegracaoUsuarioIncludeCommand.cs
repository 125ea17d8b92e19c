/*
 * Carries one user's API request for inclusion, together with the client CRM code and CNPJ, the
 * local user id, the integration command and the ProempConfig id, all packed into a
 * ParametroUsuario entity that IntegracaoUsuarioIncludeHandler reads; IsValid always returns true.
 */
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Commands
{
    public class IntegracaoUsuarioIncludeCommand : Command<Contracts.Entities.ParametroUsuario>
    {
        public IntegracaoUsuarioIncludeCommand(string crm, string cnpj, ApiUsuarioRequest objUsuario, int usuarioIntegracaoId, Contracts.Enums.ComandoIntegracao integracaoComando, int proempConfigId)
            : base(new Contracts.Entities.ParametroUsuario() { clienteCrm = crm, clienteCnpj = cnpj, usuarioRequest = objUsuario, UsuarioId = usuarioIntegracaoId, IntegracaoComando = integracaoComando, ProempConfigId = proempConfigId })
        {

        }
        public override bool IsValid()
        {
            return true;
        }
    }
}
