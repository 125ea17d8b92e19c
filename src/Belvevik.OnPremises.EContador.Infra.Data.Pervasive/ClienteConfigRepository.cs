using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Contracts.Factories;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Implementa um repositorio de ClienteConfig.
    /// </summary>
    public class ClienteConfigRepository : IClientConfigRepository
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="ClienteConfigRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public ClienteConfigRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public IEnumerable<ClienteConfig> GetClienteConfig()
        {
            // There is no filter, so every ClienteConfig row is returned. An empty table gives an
            // empty list.
            var sql = new StringBuilder();
            IMakeFactory result = _contextManager.Make;

            // The columns are not aliased, so they are read under their stored names.
            sql.Append("select ClienteConfigId, ");
            sql.Append(" codigoCliente, ");
            sql.Append(" CodigoCrm, ");
            sql.Append(" Cnpj ");


            sql.Append("FROM belvevikecont.ClienteConfig");

            // ToList forces the read inside SqlRetryHelper rather than when the caller enumerates.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                          .Include<ClienteConfig>()
                                                          .Read(sql.ToString())
                                                          .ToList());
        }
    }
}
