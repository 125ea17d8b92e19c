/*
 * Stores and reads vacation records in the BELVEVIKECONT.Ferias table for an integration flow.
 * Each method builds its query on the builder returned by `_contextManager.Make`, binds values to
 * positional `?` markers, and runs the call inside `SqlRetryHelper.ExecuteAndCapture`. Errors are
 * caught, logged under the class name through `_logging`, and turned into a fallback value (false,
 * 0 or an empty list), so callers never see an exception. `Incluir` first calls
 * `VerificarImportado` so the same integrator record is not inserted twice.
 * `RetornarProcessamento` returns rows whose command is above `FeriasComandos.Nenhum`, and
 * `Atualizar` sets the command back to `Nenhum`, which drops a handled row out of that list.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.AgendamentoFerias
{
    using Telvorix.Core.Data.Contracts.Factories;

    public class IntegracaoFeriasRepository : IIntegracaoFeriasRepository
    {
        #region PROPRIEDADES & CONSTRUTORES

        /// <summary>
        /// Source of the query builder (`Make`) used by every database call in this class.
        /// </summary>
        private readonly IContextManager _contextManager;
        /// <summary>
        /// Receives each caught exception, tagged with this class's name.
        /// </summary>
        private readonly ILogging _logging;

        public IntegracaoFeriasRepository(IContextManager contextManager, ILogging logging)
        {
            _contextManager = contextManager;
            _logging = logging;
        }
        #endregion

        #region METODOS PUBLICOS

        /// <summary>
        /// Writes the outcome of processing one record, selected by its local `FeriasId`.
        /// </summary>
        public bool Atualizar(IntegracaoFerias entidade, FeriasStatus status)
        {
            try
            {
                // A null entity returns false without logging, unlike failures inside the query.
                if (entidade == null)
                {
                    return false;
                }

                // The `?` markers are positional, so the `AddParameter` calls below must stay in
                // the same order as the markers. Moving one would write a value into the wrong
                // column.
                string sql = $@"UPDATE BELVEVIKECONT.Ferias SET
                                  IntegracaoComandoId = ?,
                                  StatusIntegradorId = ?,
                                  Anotacao = ?
                               WHERE FeriasId = ?";

                return SqlRetryHelper.ExecuteAndCapture(() =>
                {
                    var resultado = _contextManager.Make
                        .AddParameter("p0", FeriasComandos.Nenhum, DbType.Int32)
                        .AddParameter("p1", status, DbType.Int32)
                        .AddParameter("p2", entidade.Anotacao, DbType.String)
                        .AddParameter("p3", entidade.FeriasId, DbType.Int32)
                        .Execute(sql.ToString());

                    // `Convert.ToBoolean` gives true for any nonzero numeric result, so a result
                    // of 0 (no row matched this `FeriasId`) returns false.
                    return Convert.ToBoolean(resultado);
                });
            }
            catch (Exception ex)
            {                
                _logging.TrackException(GetType().Name, ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts a record from the integrator unless one with the same `FeriasIntegradorId` is
        /// already stored.
        /// </summary>
        public bool Incluir(IntegracaoFerias entidade)
        {
            try
            {
                if (entidade == null)
                {
                    // This throw is caught by the method's own catch below, so a null entity ends
                    // up logged and returns false rather than reaching the caller.
                    throw new ArgumentNullException("A entidade não pode ser nula.");
                }

                // An existing record counts as success, so repeated imports of the same integrator
                // id return true without inserting again. `VerificarImportado` returns false on
                // its own error, so in that case the insert is still attempted.
                if (VerificarImportado(entidade.FeriasIntegradorId))
                {
                    return true;
                }

                // Fourteen columns and fourteen markers. The p0–p13 parameters below follow the
                // column order one to one, and adding a column means adding both a marker and a
                // parameter in the same position.
                string sql = $@"
                            INSERT INTO BELVEVIKECONT.Ferias( 
	                            EmpresaCodigo,
	                            FuncionarioCodigo,
	                            FeriasIntegradorId,
	                            UsufruidoDe,
	                            UsufruidoAte,
	                            AbonoDias,
	                            Adiantamento13,
	                            Anotacao,
	                            StatusIntegradorId,
	                            IntegracaoComandoId,
                                AquisitivoDe,
                                AquisitivoAte,
                                AbonoData,
                                Pagamento)
                            VALUES ( ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                return SqlRetryHelper.ExecuteAndCapture(() =>
                {
                    var resultado = _contextManager.Make
                        .AddParameter("p0", entidade.EmpresaCodigo, DbType.String)
                        .AddParameter("p1", entidade.FuncionarioCodigo, DbType.String)
                        .AddParameter("p2", entidade.FeriasIntegradorId, DbType.Int32)
                        .AddParameter("p3", entidade.UsufruidoDe, DbType.DateTime)
                        .AddParameter("p4", entidade.UsufruidoAte, DbType.DateTime)
                        .AddParameter("p5", entidade.AbonoDias, DbType.Int32)
                        .AddParameter("p6", entidade.Adiantamento13, DbType.Int32)
                        .AddParameter("p7", entidade.Anotacao, DbType.String)
                        .AddParameter("p8", entidade.StatusIntegradorId, DbType.Int32)
                        .AddParameter("p9", entidade.IntegracaoComandoId, DbType.Int32)
                        .AddParameter("p10", entidade.AquisitivoDe, DbType.DateTime)
                        .AddParameter("p11", entidade.AquisitivoAte, DbType.DateTime)
                        .AddParameter("p12", entidade.AbonoData, DbType.DateTime)
                        .AddParameter("p13", entidade.Pagamento, DbType.DateTime)
                        .Execute(sql.ToString());

                    return Convert.ToBoolean(resultado);
                });
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes every vacation row for the given company and employee pair, not just one record.
        /// No null check is made on either code.
        /// </summary>
        public bool Remover(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                string sql = $"DELETE FROM BELVEVIKECONT.Ferias WHERE EmpresaCodigo = ? AND FuncionarioCodigo = ?";
                return SqlRetryHelper.ExecuteAndCapture(() =>
                {
                    var resultado = _contextManager.Make
                        .AddParameter("p0", empresaCodigo, DbType.String)
                        .AddParameter("p1", funcionarioCodigo, DbType.String)
                        .Execute(sql.ToString());

                    return Convert.ToBoolean(resultado);
                });
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                return false;
            }
        }

        /// <summary>
        /// Maps an integrator id to the local `FeriasId`.
        /// </summary>
        public int RetornarId(int feriasIntegracaoId)
        {
            try
            {
                IMakeFactory result = _contextManager.Make;

                var sql = $@"
                            SELECT  
	                            FE.FeriasId,
	                            FE.EmpresaCodigo,
	                            FE.FuncionarioCodigo,
	                            FE.FeriasIntegradorId,
	                            FE.AquisitivoDe,
	                            FE.AquisitivoAte,
	                            FE.UsufruidoDe,
	                            FE.UsufruidoAte,
	                            FE.Pagamento,
	                            FE.AbonoData,
	                            FE.AbonoDias,
	                            FE.Adiantamento13,
	                            FE.Anotacao,
	                            FE.Observacao,
	                            FE.StatusIntegradorId,
	                            FE.IntegracaoComandoId
                            FROM BELVEVIKECONT.Ferias AS FE
                            WHERE FE.FeriasIntegradorId = ?
                            ORDER BY FE.FeriasId";

                // The parameter is bound to `result` before the lambda runs, and the lambda reads
                // through that same builder object.
                result.AddParameter("p0", feriasIntegracaoId, DbType.Int32);

                return SqlRetryHelper.ExecuteAndCapture(() => {

                    // If several rows share the integrator id, `ORDER BY FeriasId` with
                    // `FirstOrDefault` picks the lowest `FeriasId`. With no row, the `FeriasId` of
                    // a freshly constructed `IntegracaoFerias` is returned instead.
                    return ((result.Include<IntegracaoFerias>().Read(sql.ToString())).ToList().FirstOrDefault() ?? new IntegracaoFerias()).FeriasId;
                });
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);

                // 0 is returned on error, so callers cannot tell a failure from whatever the
                // empty-entity fallback above yields if that is also 0.
                return 0;
            }
        }

        /// <summary>
        /// Lists the rows that still have a command to process, in `FeriasId` order, enriched with
        /// the company's `EmpresaId` and the employee's `FuncionarioId`.
        /// </summary>
        public IEnumerable<IntegracaoFerias> RetornarProcessamento()
        {
            try
            {
                IMakeFactory result = _contextManager.Make;

                var sql = $@"
                            SELECT  
	                            FE.FeriasId,
	                            FE.EmpresaCodigo,
	                            FE.FuncionarioCodigo,
	                            FE.FeriasIntegradorId,
	                            FE.AquisitivoDe,
	                            FE.AquisitivoAte,
	                            FE.UsufruidoDe,
	                            FE.UsufruidoAte,
	                            FE.Pagamento,
	                            FE.AbonoData,
	                            FE.AbonoDias,
	                            FE.Adiantamento13,
	                            FE.Anotacao,
	                            FE.Observacao,
	                            FE.StatusIntegradorId,
	                            FE.IntegracaoComandoId,
                                EE.EmpresaId,
                                (SELECT TOP 1 FuncionarioId FROM BELVEVIKECONT.Funcionarios AS EFN 
							            WHERE EFN.EmpresaCodigo = FE.EmpresaCodigo AND
							                  EFN.FuncionarioCodigo = FE.FuncionarioCodigo)
                                AS FuncionarioId
                            FROM BELVEVIKECONT.Ferias AS FE
                            INNER JOIN BELVEVIKECONT.Empresa AS EE ON EE.Codigo = FE.EmpresaCodigo 
                            WHERE FE.IntegracaoComandoId > ?
                            ORDER BY FE.FeriasId";

                // `Nenhum` is the lower bound: only rows whose `IntegracaoComandoId` is strictly
                // greater are returned, so a row set to `Nenhum` by `Atualizar` is excluded.
                result.AddParameter("p0", FeriasComandos.Nenhum, DbType.Int32);

                return SqlRetryHelper.ExecuteAndCapture(() => {

                    return (result.Include<IntegracaoFerias>().Read(sql.ToString())).ToList();
                });
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);

                // A failed read yields an empty list, the same result as having nothing to
                // process.
                return new List<IntegracaoFerias> { };
            }
        }

        /// <summary>
        /// Checks whether any row already carries the given integrator id. `Incluir` relies on this
        /// to avoid duplicates.
        /// </summary>
        public bool VerificarImportado(int feriasIntegracaoId)
        {
            try
            {
                IMakeFactory result = _contextManager.Make;

                var sql = $@"
                            SELECT  
	                            FE.FeriasId,
	                            FE.EmpresaCodigo,
	                            FE.FuncionarioCodigo,
	                            FE.FeriasIntegradorId,
	                            FE.AquisitivoDe,
	                            FE.AquisitivoAte,
	                            FE.UsufruidoDe,
	                            FE.UsufruidoAte,
	                            FE.Pagamento,
	                            FE.AbonoData,
	                            FE.AbonoDias,
	                            FE.Adiantamento13,
	                            FE.Anotacao,
	                            FE.Observacao,
	                            FE.StatusIntegradorId,
	                            FE.IntegracaoComandoId
                            FROM BELVEVIKECONT.Ferias AS FE
                            WHERE FE.FeriasIntegradorId = ?
                            ORDER BY FE.FeriasId";

                result.AddParameter("p0", feriasIntegracaoId, DbType.Int32);

                return SqlRetryHelper.ExecuteAndCapture(() =>
                {

                    // The full rows are loaded and `Any()` reports whether at least one came back.
                    // Zero rows or a caught error both give false.
                    return (result.Include<IntegracaoFerias>().Read(sql.ToString())).ToList().Any();
                });
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);

                return false;
            }
        }

        #endregion
    }
}
