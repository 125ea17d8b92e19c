/*
 * Reads contract rows that still carry a pending integration command and writes the result back to
 * them. GetIntegracoes returns every Contratos row whose IntegracaoComandoId differs from
 * ComandoIntegracao.NaoIntegrado. Update stores the caller's status and resets the command to
 * NaoIntegrado, so an updated row no longer matches that read. Both methods take their command
 * from the shared IContextManager, and both log failures instead of throwing.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Contratos
{
    public class IntegracaoContratosRepository : IIntegracaoContratosRepository
    {
        #region Fields

        private readonly ILogging _logging;
        private readonly IContextManager _contextManager;

        #endregion

        #region ctor

        public IntegracaoContratosRepository(ILogging logging, IContextManager contextManager)
        {
            _logging = logging;
            _contextManager = contextManager;
        }

        #endregion

        #region Implementation of IIntegracaoContratosRepository

        public IEnumerable<IntegracaoContratos> GetIntegracoes()
        {
            try
            {
                var make = _contextManager.Make;
                // The inner join to Empresa drops contracts whose EmpresaCodigo has no company
                // row. EmpresaCodigo is selected twice so it also comes back as EmpresaExternoId,
                // and the aliases rename columns, for example TipodeContrato to TipoContrato.
                var sql = @"
                                SELECT
                                  CO.ContratoId,
                                  CO.EmpresaCodigo,
                                  CO.EmpresaCodigo EmpresaExternoId,
                                  CO.FuncionarioCodigo FuncionarioExternoId,
                                  CO.TipodeContrato TipoContrato,
                                  CO.Vencimento VencimentoContrato,
                                  CO.Prorrogacao ProrrogacaoContrato,
                                  CO.IntegracaoComandoId,
                                  CO.SituacaoId SituacaoIntegracaoId
                                FROM BELVEVIKECONT.Contratos CO
                                INNER JOIN BELVEVIKECONT.Empresa EE ON EE.Codigo = CO.EmpresaCodigo
                                WHERE CO.IntegracaoComandoId <> ?";

                // This value fills the single ? marker, so only rows already at NaoIntegrado are
                // excluded.
                make.AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32);
                return make.Include<IntegracaoContratos>().Read(sql).ToList();
            }
            catch (Exception e)
            {
                // Any exception is logged under the class name and becomes an empty list, so
                // callers get the same result as when nothing is pending.
                _logging.TrackException(GetType().Name, e);
                return new List<IntegracaoContratos>();
            }
        }

        public bool Update(StatusIntegracao statusIntegracao, long contratoId)
        {
            try
            {
                string sql = @"UPDATE BELVEVIKECONT.Contratos SET
                                  IntegracaoComandoId = ?,
                                  SituacaoId = ?
                               WHERE ContratoId = ?";
                // The whole command, parameters included, is built inside the delegate passed to
                // SqlRetryHelper.ExecuteAndCapture, so each run of the delegate starts again from
                // _contextManager.Make. The ? markers take their values in the order the
                // parameters are added: command, status, then contract id.
                return SqlRetryHelper.ExecuteAndCapture(() => Convert
                    .ToBoolean(_contextManager.Make
                                              .AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32)
                                              .AddParameter("p1", statusIntegracao, DbType.Int32)
                                              .AddParameter("p2", contratoId, DbType.Int32)
                                              .Execute(sql.ToString())));
            }
            catch (Exception e)
            {
                // A failure is logged and reported as false rather than thrown.
                _logging.TrackException(GetType().Name, e);
                return false;
            }
        }

        #endregion
    }
}
