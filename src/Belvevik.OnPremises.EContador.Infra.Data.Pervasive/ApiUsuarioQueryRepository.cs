/*
 * Reads rows from the cproemp50.prg_empresa_btr table and returns code, name, state, e-mail, SENHA
 * and EmpresaPermissaoAcesso as ApiUsuario rows. Handle checks the filter for null and builds the
 * SELECT text in a StringBuilder. It may add a codigoBtr filter, bound as a positional parameter
 * on the same factory that runs the read. The result is a list materialized inside
 * SqlRetryHelper.ExecuteAndCapture.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.Filters;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Contracts.Factories;
using Telvorix.Core.Domain.Interfaces.Queries;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Repositório de <see cref="ApiUsuario"/>.
    /// </summary>
    public class ApiUsuarioQueryRepository : IQueryHandler<PorIdUsuarioFilter, IEnumerable<ApiUsuario>>
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="ApiUsuarioQueryRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public ApiUsuarioQueryRepository(IContextManager contextManager) => _contextManager = contextManager;

        /// <inheritdoc />
        public IEnumerable<ApiUsuario> Handle(PorIdUsuarioFilter query)
        {
            // Guards the filter before its IdUsuario is read.
            if (query == null)
                throw new System.ArgumentNullException(nameof(query));

            var sql = new StringBuilder();
            IMakeFactory result = _contextManager.Make;

            sql.Append("SELECT codigobtr as ExternoId,                            ");
            sql.Append("        NOME as Nome,                                     ");
            sql.Append("        uf as Uf,                                         ");
            sql.Append("        email as Email,                                   ");
            // Ativa is selected as a constant null, so that field always reads as null in the
            // result.
            sql.Append("        null as Ativa,                                    ");
            sql.Append("        SENHA as senha,                                   ");
            sql.Append("        EmpresaPermissaoAcesso as EmpresaPermissaoAcesso  ");
            sql.Append("FROM cproemp50.prg_empresa_btr                           ");

            // An empty IdUsuario leaves the query unfiltered and returns every row of the table;
            // otherwise IdUsuario is compared with codigoBtr.
            if (query.IdUsuario.Length > 0)
            {
                sql.Append(" WHERE codigoBtr = ?");

                result.AddParameter("p0", query.IdUsuario, DbType.String);
            }

            // Materializing with ToList inside the delegate makes the read finish within the
            // ExecuteAndCapture call.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                           .Include<ApiUsuario>()
                                                           .Read(sql.ToString())
                                                           .ToList());
        }
    }
}
