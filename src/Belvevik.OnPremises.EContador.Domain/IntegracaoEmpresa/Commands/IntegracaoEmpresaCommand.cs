/*
 * Carries the client configuration and the Proemp configuration list to a handler, packed into a
 * ParametroEmpresa that the base Command exposes. IsValid accepts every instance, so neither value
 * is checked for null here.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Collections.Generic;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands
{
    public class IntegracaoEmpresaCommand : Command<ParametroEmpresa>
    {
        public IntegracaoEmpresaCommand(ClienteConfig clienteConfig, IEnumerable<ProempConfig> lstProemp) : base(new ParametroEmpresa 
        {
            ClienteConfig = clienteConfig,
            ListaProemp = lstProemp
        })
        { }

        public override bool IsValid()
        {
            return true;
        }
    }
}
