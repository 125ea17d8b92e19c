/*
 * Inserts one row into belvevikecont.comunicacaoLog from a GravarArquivoDeLogEntitie and returns
 * what the factory's Execute reports. The SQL text is fixed, and the four values are bound as
 * positional parameters inside the delegate given to SqlRetryHelper.ExecuteAndCapture.
 */
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Data;
using Telvorix.Core.Data.Contracts.Context;
using System.Text;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.GravarArquivoDeLog;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Implementa um repositorio de GravarArquivoDeLog.
    /// </summary>
    public class GravarArquivoDeLogRepository : IGravarArquivoDeLogRepository
    {

        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="GravarArquivoDeLogRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public GravarArquivoDeLogRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public int AdicionarLogNoBanco(GravarArquivoDeLogEntitie entity, string filePath)
        {
            // A null entity would fail once its properties are read for the parameters, so it is
            // rejected up front with ArgumentNullException.
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            var sql = new StringBuilder();

            sql.Append("INSERT INTO belvevikecont.comunicacaoLog");
            sql.Append(" (SituacaoId, DataHora, FilePath, Mensagem) ");
            // The four ? markers match the four column names in order: SituacaoId, DataHora,
            // FilePath, Mensagem.
            sql.Append(" VALUES (?, ?, ?, ?)");

            // The factory is taken from Make and the parameters are added inside the lambda. Each
            // time the delegate runs, it starts from a new factory and binds the four values in
            // marker order.
            return SqlRetryHelper.ExecuteAndCapture(() => _contextManager
                                                            .Make
                                                            .AddParameter("p0", entity.SituacaoId, DbType.Int32)
                                                            .AddParameter("p1", entity.DataHora, DbType.DateTime)
                                                            .AddParameter("p2", entity.FilePath, DbType.String)
                                                            .AddParameter("p3", entity.Mensagem, DbType.String)
                                                            .Execute(sql.ToString()));
        }
    }
}
