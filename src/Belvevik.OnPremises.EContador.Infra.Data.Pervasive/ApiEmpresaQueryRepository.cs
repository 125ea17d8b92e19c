/*
 * Reads company records from the cproemp50.prg_empresa_btr table and returns them as
 * ApiEmpresasRequest rows, with each column renamed to an alias. Handle first builds the SELECT
 * text. It may then narrow the query to one codigoBtr through a positional parameter, held on the
 * same factory that later runs the query. The rows come back as a list produced inside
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
    /// Repositório de <see cref="ApiEmpresasRequest"/>.
    /// </summary>
    public class ApiEmpresaQueryRepository : IQueryHandler<PorIdEmpresaFilter, IEnumerable<ApiEmpresasRequest>>
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="ApiEmpresaQueryRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public ApiEmpresaQueryRepository(IContextManager contextManager) => _contextManager = contextManager;

        /// <inheritdoc />
        public IEnumerable<ApiEmpresasRequest> Handle(PorIdEmpresaFilter query)
        {
            // Rejects a null filter before any SQL is built, because the filter's IdEmpresa is
            // read further down.
            if (query == null)
            {
                throw new System.ArgumentNullException(nameof(query));
            }

            var sql = new StringBuilder();
            // The one factory taken from Make carries both the optional parameter and the final
            // Read, so the parameter has to be added to this same object before the query runs.
            IMakeFactory result = _contextManager.Make;

            sql.Append("SELECT codigobtr as ExternoId,                       ");
            sql.Append("        razsoc as Nome,                              ");
            sql.Append("        uf as Uf,                                    ");
            sql.Append("        apelido as NomeFantasia,                     ");
            sql.Append("        cnpjcpf as CpfCnpj,                          ");
            sql.Append("        email as Email,                              ");
            // Columns selected as a literal null have no source column in this table; their
            // aliases still appear in the result, and each such field reads as null.
            sql.Append("        null as Ativa,                               ");
            sql.Append("        inscest as InscricaoEstadual,                ");
            sql.Append("        inscmun as InscricaoMunicipal,               ");
            sql.Append("        cep as Cep,                                  ");
            sql.Append("        integracao as Integra,                       ");
            sql.Append("        logradouro as Endereco,                      ");
            sql.Append("        numero as EnderecoNumero,                    ");
            sql.Append("        complemento as EnderecoComplemento,          ");
            sql.Append("        bairro as Bairro,                            ");
            sql.Append("        null as Atividade,                           ");
            sql.Append("        codcnaefiscal as Cnae,                       ");
            sql.Append("        null as Cei,                                 ");
            sql.Append("        tel as Telefone,                             ");
            sql.Append("        null as ControlaransferenciaEntreTomadores,  ");
            sql.Append("        null as UsuarioPermissaoAcesso               ");
            // Every fragment ends in padding spaces, so appending the WHERE clause right after the
            // table name still leaves the tokens separated.
            sql.Append("FROM cproemp50.prg_empresa_btr                       ");

            // An empty IdEmpresa adds no WHERE clause and no parameter, so every row of the table
            // is returned. With a value such as "123", only rows whose codigoBtr equals "123" come
            // back.
            if (query.IdEmpresa.Length > 0)
            {
                sql.Append(" WHERE codigoBtr = ?");

                // The ? marker is positional, so this single parameter binds to it whatever its
                // name.
                result.AddParameter("p0", query.IdEmpresa, DbType.String);
            }

            // ToList runs inside the delegate, so the rows are read while ExecuteAndCapture
            // executes it, not later when the caller enumerates the result.
            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                           .Include<ApiEmpresasRequest>()
                                                           .Read(sql.ToString())
                                                           .ToList());
        }
    }
}
