/*
 * Writes integration log rows to belvevikecont.integracaoLog and reads one back by its
 * IntegracaoLogId. Add binds the twelve column values as positional parameters in the same order
 * as the column list and stamps the row with the local time of insertion. It runs the statement
 * through SqlRetryHelper.ExecuteAndCapture. GetByProempAndCodigoId reads directly through the
 * factory and keeps only the first row.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Implementa um repositorio de LogIntegracao.
    /// </summary>
    public class LogIntegracaoRepository : ILogIntegracaoRepository
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="LogIntegracaoRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public LogIntegracaoRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public bool Remove(int id)
        {
            return true;
        }

        /// <summary>
        /// Filters on IntegracaoLogId alone; FirstOrDefault returns the type's default when no row
        /// matches, otherwise the first row read.
        /// </summary>
        public LogIntegracao GetByProempAndCodigoId(int id)
        {
            return System.Linq.Enumerable.FirstOrDefault(_contextManager.Make
                .AddParameter("p0", id, System.Data.DbType.Int32)
                .Include<LogIntegracao>()
                .Read("SELECT * FROM belvevikecont.integracaoLog WHERE IntegracaoLogId = ?"));
        }

        /// <inheritdoc />
        public int Add(LogIntegracao entity)
        {
            // A null entity is rejected before its properties are read for the parameters.
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            var sql = new StringBuilder();


            sql.Append("INSERT INTO belvevikecont.integracaoLog");
            sql.Append(" (IntegracaoComandoId, ");
            sql.Append(" UsuarioId, ");
            sql.Append(" EmpresaId, ");
            sql.Append(" ProempConfigId, ");
            sql.Append(" mensagem, ");
            sql.Append(" datahora, ");
            sql.Append(" DocumentoId, ");
            sql.Append(" FuncionarioId, ");
            sql.Append(" ContratoId, ");
            sql.Append(" PrevisaoFeriasId, ");
            sql.Append(" FeriasId, ");
            sql.Append(" EventoId) ");
            // There are twelve markers, one per listed column, so the parameters p0 to p11 below
            // must keep this column order.
            sql.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            // ProempConfigId is bound as a string while the other ids are Int32. Mensagem gets a
            // trailing space, so a null or empty message is stored as a single space. The datahora
            // value is DateTime.Now at the moment the delegate runs, not a time from the entity.
            // EventosId fills the EventoId column. Execute receives true as a second argument, and
            // its result is returned as Add's int.
            return SqlRetryHelper.ExecuteAndCapture(() => _contextManager
                                                              .Make
                                                              .AddParameter("p0", entity.IntegracaoComandoId, System.Data.DbType.Int32)
                                                              .AddParameter("p1", entity.UsuarioId, System.Data.DbType.Int32)
                                                              .AddParameter("p2", entity.EmpresaId, System.Data.DbType.Int32)
                                                              .AddParameter("p3", entity.ProempConfigId, System.Data.DbType.String)
                                                              .AddParameter("p4", entity.Mensagem + " ", System.Data.DbType.String)
                                                              .AddParameter("p5", DateTime.Now, System.Data.DbType.DateTime)
                                                              .AddParameter("p6", entity.DocumentoId, System.Data.DbType.Int32)
                                                              .AddParameter("p7", entity.FuncionarioId, System.Data.DbType.Int32)
                                                              .AddParameter("p8", entity.ContratoId, System.Data.DbType.Int32)
                                                              .AddParameter("p9", entity.PrevisaoFeriasId, System.Data.DbType.Int32)
                                                              .AddParameter("p10", entity.FeriasId, System.Data.DbType.Int32)
                                                              .AddParameter("p11", entity.EventosId, System.Data.DbType.Int32)
                                                              .Execute(sql.ToString(), true));
        }
    }
}
