/*
 * Reads user integration rows from belvevikecont.usuario as UsuarioIntegracaoViewModel items, with
 * fk_integracaoComando read as StatusIntegracao and fk_situacao as Situacao. Handle checks the
 * filter and may restrict rows by codigo through a positional parameter on the same factory that
 * performs the read. It returns the list built inside SqlRetryHelper.ExecuteAndCapture.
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
    /// Repositório de <see cref="UsuarioIntegracaoViewModel"/>.
    /// </summary>
    public class IntegracaoUsuarioQueryRepository : IQueryHandler<PorIdUsuarioFilter, IEnumerable<UsuarioIntegracaoViewModel>>
    {
        /// <summary>
        /// Source of the factory used by Handle.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="IntegracaoUsuarioQueryRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public IntegracaoUsuarioQueryRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public IEnumerable<UsuarioIntegracaoViewModel> Handle(PorIdUsuarioFilter query)
        {
            // IdUsuario is read below, so a null filter is rejected first.
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            var sql = new StringBuilder();
            IMakeFactory result = _contextManager.Make;

            sql.Append("select id as IntegracaoId, ");
            sql.Append("codigo, ");
            sql.Append(" fk_integracaoComando as StatusIntegracao, ");
            sql.Append(" fk_situacao as Situacao ");
            sql.Append(" FROM belvevikecont.usuario");


            // An empty IdUsuario returns every usuario row; any other value keeps only rows whose
            // codigo equals it.
            if (query.IdUsuario.Length > 0)
            {
                sql.Append(" WHERE codigo = ?");

                result.AddParameter("p0", query.IdUsuario, DbType.String);
            }

            // ToList inside the delegate completes the read within ExecuteAndCapture.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                           .Include<UsuarioIntegracaoViewModel>()
                                                           .Read(sql.ToString())
                                                           .ToList());
        }
    }
}
