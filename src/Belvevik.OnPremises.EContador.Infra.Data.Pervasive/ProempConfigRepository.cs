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
    /// Implementa um repositorio de ProempConfig.
    /// </summary>
    public class ProempConfigRepository : IProempConfigRepository
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="ProempConfigRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public ProempConfigRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public IEnumerable<ProempConfig> GetProempConfig()
        {
            // There is no filter, so every ProempConfig row is returned. An empty table gives an
            // empty list.
            var sql = new StringBuilder();
            IMakeFactory result = _contextManager.Make;

            // The columns are not aliased, so they are read under their stored names.
            sql.Append("select ProempConfigId, ");
            sql.Append(" Proemp, ");
            sql.Append(" Endereco, ");
            sql.Append(" EnderecoLogicoProemp, ");
            sql.Append(" EnderecoLogicoBelvevikWin, ");
            sql.Append(" BelvevikWin ");


            sql.Append("FROM belvevikecont.ProempConfig");

            // ToList forces the whole read to happen inside SqlRetryHelper.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                          .Include<ProempConfig>()
                                                          .Read(sql.ToString())
                                                          .ToList());

        }
    }
}
