/*
 * Asks for a company to be removed remotely. It packs the client CRM and CNPJ, the API request
 * body, the local integration row id, the command and the Proemp configuration id into a
 * ParametroEmpresa that IntegracaoEmpresaRemoveHandler reads through Entity.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands
{
    public class IntegracaoEmpresaRemoveCommand : Command<ParametroEmpresa>
    {
        public IntegracaoEmpresaRemoveCommand(string crm, string cnpj, ApiEmpresasRequest objEmpresa, int empresaIntegracaoId, ComandoIntegracao integracaoComando, int proempConfigId) : base(
            new ParametroEmpresa
            {
                clienteCrm = crm,
                clienteCnpj = cnpj,
                empresaRequest = objEmpresa,
                EmpresaIntegracaoId = empresaIntegracaoId,
                IntegracaoComando = integracaoComando,
                ProempConfigId = proempConfigId
            })
        { }

        /// <summary>
        /// Always returns true, so an empty crm or a null objEmpresa reaches the handler without
        /// any check at this point.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }
    }
}
