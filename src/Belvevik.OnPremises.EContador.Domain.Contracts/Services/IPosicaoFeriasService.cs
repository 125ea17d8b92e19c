/*
 * Declares processing of IntegracaoPrevisaoFerias records under a ProempConfig: a void method over
 * a whole sequence, and a single-record method returning an unnamed bool paired with a record.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Collections.Generic;
using Entity = Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Services
{
    public interface IPosicaoFeriasService
    {
        void ProcessarAutomacaoPrevisaoFerias(ProempConfig proemp,
            IEnumerable<Entity.IntegracaoPrevisaoFerias> models);
        (bool, Entity.IntegracaoPrevisaoFerias) ProcessarIntegracaoPrevisaoFerias(
            ProempConfig proemp,
            Entity.IntegracaoPrevisaoFerias model);
    }
}
