/*
 * Local store for IntegracaoFerias records. It inserts, updates with a FeriasStatus, lists records
 * for processing, maps an integrator id to a local id, checks whether one was imported, and
 * removes by company and employee codes.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias
{
    public interface IIntegracaoFeriasRepository
    {
        bool Incluir(IntegracaoFerias entidade);

        bool Atualizar(IntegracaoFerias entidade, FeriasStatus status);

        IEnumerable<IntegracaoFerias> RetornarProcessamento();

        int RetornarId(int feriasIntegracaoId);

        bool VerificarImportado(int feriasIntegracaoId);

        bool Remover(string empresaCodigo, string funcionarioCodigo);
    }
}
