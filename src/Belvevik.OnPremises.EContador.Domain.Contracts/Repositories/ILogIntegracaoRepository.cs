/*
 * Adds, reads by id and removes LogIntegracao entries. Add returns an int.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface ILogIntegracaoRepository
    {
        int Add(LogIntegracao entity);
        LogIntegracao GetByProempAndCodigoId(int id);
        bool Remove(int id);
    }
}
