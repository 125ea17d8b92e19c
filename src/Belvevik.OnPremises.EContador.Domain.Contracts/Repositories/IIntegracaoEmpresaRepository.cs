/*
 * Store for company integrations: add returning an int, update status by id, remove by id, and
 * list by Proemp address.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IIntegracaoEmpresaRepository
    {
        int Add(EmpresaIntegracao entity);

        bool Update(StatusIntegracao situacao, int empresaIntegracaoId);

        bool Remove(int id);

        IEnumerable<EmpresaIntegracao> GetEmpresas(string enderecoProemp);
    }
}
