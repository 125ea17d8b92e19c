/*
 * Lists contract integrations and sets the StatusIntegracao of one contract by id, reporting
 * success as a bool.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos
{
    public interface IIntegracaoContratosRepository
    {
        IEnumerable<IntegracaoContratos> GetIntegracoes();

        bool Update(StatusIntegracao statusIntegracao, long contratoId);
    }
}
