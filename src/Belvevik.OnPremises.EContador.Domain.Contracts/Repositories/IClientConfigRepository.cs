/*
 * Returns the stored client configurations as ClienteConfig entries.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IClientConfigRepository
    {
        IEnumerable<ClienteConfig> GetClienteConfig();
    }
}
