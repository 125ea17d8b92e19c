/*
 * Returns the stored Proemp configurations as ProempConfig entries.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IProempConfigRepository
    {
        IEnumerable<ProempConfig> GetProempConfig();
    }
}
