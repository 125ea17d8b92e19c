/*
 * Looks up integration rows in belvevikecont.empresa, mapping id, fk_proemp, idEContador and
 * fk_integracaoComando to EmpresaIntegracaoViewModel fields. Handle checks the filter and may
 * restrict rows by fk_proemp through a positional parameter on the factory that performs the read.
 * It returns the list built inside SqlRetryHelper.ExecuteAndCapture.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.Filters;
using Belvevik.OnPremises.EContador.Application.Contracts.ViewModels;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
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
    /// Repositório de <see cref="EmpresaIntegracaoViewModel"/>.
    /// </summary>
    public class IntegracaoEmpresaQueryRepository : IQueryHandler<PorProempFilter, IEnumerable<EmpresaIntegracaoViewModel>>
    {
        /// <summary>
        /// Supplies, through Make, the factory that binds the parameter and runs the read in
        /// Handle.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="IntegracaoEmpresaQueryRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public IntegracaoEmpresaQueryRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public IEnumerable<EmpresaIntegracaoViewModel> Handle(PorProempFilter query)
        {
            // A null filter is rejected, because ProempCodigo is read below.
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            var sql = new StringBuilder();
            IMakeFactory result = _contextManager.Make;

            sql.Append("select id as EmpresaIntegracaoId, ");
            sql.Append(" fk_proemp as ProempCodigo, ");
            sql.Append(" idEContador as EmpresaCodigo, ");
            sql.Append(" fk_integracaoComando as IntegracaoComando ");
            sql.Append(" FROM belvevikecont.empresa");

            // With an empty ProempCodigo no WHERE clause is appended and every empresa row is
            // returned; otherwise only rows whose fk_proemp equals the given code come back.
            if (query.ProempCodigo.Length > 0)
            {
                sql.Append(" WHERE fk_proemp = ?");

                result.AddParameter("p0", query.ProempCodigo, DbType.String);
            }

            // ToList inside the delegate forces the read to complete within ExecuteAndCapture.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                          .Include<EmpresaIntegracaoViewModel>()
                                                          .Read(sql.ToString())
                                                          .ToList());
        }
    }
}
