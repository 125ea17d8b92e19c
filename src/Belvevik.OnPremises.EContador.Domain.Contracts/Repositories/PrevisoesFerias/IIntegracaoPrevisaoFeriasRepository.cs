/*
 * Local store for vacation forecasts. It lists pending integrations and automations for a Proemp,
 * gathers automation data for one employee, checks whether a row is integrated, and reads an
 * acquisition period. It also inserts, removes, and updates a row with both a StatusIntegracao and
 * a ComandoIntegracao.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias
{
    public interface IIntegracaoPrevisaoFeriasRepository
    {

        IEnumerable<IntegracaoPrevisaoFerias> GetIntegracoes();

        IEnumerable<IntegracaoPrevisaoFerias> GetAutomacoes(string proemp);

        AutomacaoPrevisaoFerias RetornaDadosAutomacao(string proemp, string empresaCodigo, string funcionarioCodigo);

        bool RetornarIntegrado(IntegracaoPrevisaoFerias model);

        IntegracaoPrevisaoFerias RetornarPeriodoAquisitivo(string empresaCodigo, string funcionarioCodigo);

        /// <summary>
        /// This update is the only one in this store that sets status and command together on one
        /// model.
        /// </summary>
        bool Atualizar(StatusIntegracao statusIntegracao, ComandoIntegracao comandoIntegracao, IntegracaoPrevisaoFerias model);

        bool Incluir(IntegracaoPrevisaoFerias model);

        bool Remover(string empresaCodigo, string funcionarioCodigo);
    }
}
