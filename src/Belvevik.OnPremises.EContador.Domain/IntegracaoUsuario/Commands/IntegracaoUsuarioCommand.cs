/*
 * Wraps a client configuration and a sequence of ProempConfig entries into an IntegracaoUsuario
 * entity that becomes the command payload; IsValid always returns true, so neither argument is
 * checked, not even for null.
 */
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Commands
{
    public class IntegracaoUsuarioCommand : Command<Contracts.Entities.IntegracaoUsuario>
    {
        public IntegracaoUsuarioCommand(ClienteConfig clienteConfig, IEnumerable<ProempConfig> lstProemp) : base(new Contracts.Entities.IntegracaoUsuario() { ClienteConfig = clienteConfig, ListaProemp = lstProemp })
        {
        }
        public override bool IsValid()
        {
            return true;
        }
    }
}
