/*
 * Declares building one ApiContratosRequest from a whole sequence of IntegracaoContratos entities,
 * so many contracts go out in a single request.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Contratos;
using System.Collections.Generic;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoContrato
{
    public interface IContratoRequest
    {
        ApiContratosRequest RetornarContratosRequest(IEnumerable<IntegracaoContratos> contratos);
    }
}
