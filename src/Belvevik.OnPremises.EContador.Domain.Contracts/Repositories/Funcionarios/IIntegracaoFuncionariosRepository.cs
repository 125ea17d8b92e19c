/*
 * Reads employee integrations for a given Proemp address into a list. It updates status by long id
 * and deletes by company and employee codes.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios
{
    public interface IIntegracaoFuncionarioRepository
    {
        IList<IntegracaoFuncionario> GetIntegracoes(string enderecoProemp);

        bool Update(StatusIntegracao statusIntegracao, long funcionarioId);

        bool Delete(string empresaCodigo, string funcionarioCodigo);
    }
}
