/*
 * Reads and updates company integration entries in belvevikecont.EMPRESA, together with the
 * matching company data held in a schema whose name comes from a path string. GetEmpresas joins
 * prg_empresa_btr, prg_cnae2007 and prg_uf from that schema with the empresa table and returns
 * entries whose IntegracaoComandoId is not ComandoIntegracao.Vazio. Update stores a new SituacaoId
 * and resets IntegracaoComandoId to Vazio, so an updated entry drops out of the next GetEmpresas
 * result. Remove deletes by EmpresaId. Both report success as a positive affected-row count and
 * call Execute directly, not through SqlRetryHelper.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Contracts.Factories;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Implementa um repositorio de EmpresaIntegracao.
    /// </summary>
    public class IntegracaoEmpresaRepository : IIntegracaoEmpresaRepository
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="IntegracaoEmpresaRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public IntegracaoEmpresaRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public int Add(EmpresaIntegracao entity)
        {
            return 1;
        }

        /// <summary>
        /// Returns entries whose IntegracaoComandoId differs from Vazio, with the company text
        /// fields trimmed and cut to fixed maximum lengths.
        /// </summary>
        public IEnumerable<EmpresaIntegracao> GetEmpresas(string enderecoProemp)
        {
            var sql = new StringBuilder();

          

            IMakeFactory result = _contextManager.Make;

            // Builds the schema name from enderecoProemp by first removing the ":\" sequence and
            // then dropping every character that is not a letter, digit or underscore. For
            // example, "C:\proemp50" becomes "Cproemp50". A null enderecoProemp throws at Replace.
            var sProemp = new string(enderecoProemp.Replace(@":\", string.Empty)
                                                   .Where(c => char.IsLetterOrDigit(c) || c == '_')
                                                   .ToArray());

            sql.Append("SELECT ");
            sql.Append("  a.EmpresaId as EmpresaIntegracaoId,   ");
            sql.Append("  a.IntegracaoComandoId as IntegracaoComando, ");
            sql.Append("  a.SituacaoId  as Situacao, 			");

            // Each text column is trimmed on both sides and cut with left to a fixed width, for
            // example Uf to 2 characters and Cep to 8, so no value exceeds that width.
            sql.Append("  left(ltrim(rtrim(codigoBtr)),50) as ExternoId, ");
            sql.Append("  left(ltrim(rtrim(b.uf)),2) as Uf,    ");
            sql.Append("  left(ltrim(rtrim(razsoc)), 50) as Nome,     ");
            sql.Append("  left(ltrim(rtrim(apelido)), 50) as NomeFantasia,     ");
            sql.Append("  ltrim(rtrim(cnpjcpf)) as CpfCnpj,  ");
            sql.Append("  left(ltrim(rtrim(email)),100) as Email,    ");
            sql.Append("  null as Ativa,          ");
            sql.Append("  left(ltrim(rtrim(inscest)),16) as InscricaoEstadual, ");
            sql.Append("  left(ltrim(rtrim(inscmun)),16) as InscricaoMunicipal,   ");
            sql.Append("  left(ltrim(rtrim(cep)),8) as Cep,                  ");
            sql.Append("  null as Integra,                    ");
            // Endereco joins the trimmed street type, a space and the untrimmed logradouro, then
            // cuts the whole result to 50 characters.
            sql.Append("  left(ltrim(rtrim(tipolograd)) + ' ' + logradouro,50) as Endereco,  ");
            sql.Append("  left(ltrim(rtrim(numero)),10) as EnderecoNumero,    ");
            sql.Append("  left(ltrim(rtrim(complemento)),60) as EnderecoComplemento,	");
            sql.Append("  left(ltrim(rtrim(bairro)),20) as Bairro,        ");
            sql.Append("  left(ltrim(rtrim(c.descr)), 30) as Atividade,                     ");
            sql.Append("  ltrim(rtrim(codcnaefiscal)) as Cnae, ");
            sql.Append("  null as Cei,              ");
            // Telefone concatenates the trimmed DDD and the trimmed number before limiting the
            // result to 20 characters.
            sql.Append("  left(ltrim(rtrim(telddd))+ltrim(rtrim(tel)),20) as Telefone,     ");
            sql.Append("  null as ControlaransferenciaEntreTomadores,  			");
            sql.Append("  null as UsuarioPermissaoAcesso,               			");
            sql.Append("  left(ltrim(rtrim(b.irregimeTributacao)), 1) as RegimeTributario,    ");
            sql.Append("  left(ltrim(rtrim(b.personalidad)), 1) as Personalidade,    ");
            // CodigoMunicipio concatenates the right-trimmed ibge code from prg_uf with the
            // company's right-trimmed cod_ibge.
            sql.Append("  CONCAT(rtrim(u.ibge), rtrim(b.cod_ibge )) as CodigoMunicipio    ");
            sql.Append("FROM " + sProemp + ".prg_empresa_btr b           ");
            // The inner join keeps only companies that have an entry in belvevikecont.empresa. The
            // left join to prg_cnae2007 keeps companies without a matching CNAE, whose Atividade
            // is then null. The inner join to prg_uf drops companies whose uf has no row there.
            sql.Append("INNER JOIN belvevikecont.empresa a ON b.codigobtr = a.Codigo ");
            sql.Append("LEFT JOIN " + sProemp + ".prg_cnae2007 c on c.codigo = b.codcnaefiscal ");
            sql.Append("INNER JOIN " + sProemp + ".prg_uf u ON u.uf = b.uf ");
            sql.Append("WHERE a.IntegracaoComandoId <> ?");

            // Binds ComandoIntegracao.Vazio as Int32 for the single ? marker.
            result.AddParameter("p0", ComandoIntegracao.Vazio, DbType.Int32);

            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                          .Include<EmpresaIntegracao>()
                                                          .Read(sql.ToString())
                                                          .ToList());
        }

        /// <inheritdoc />
        public bool Remove(int id)
        {
            // Deletes by EmpresaId and returns true only when at least one row was affected.
            var sql = new StringBuilder();

            sql.Append("DELETE FROM belvevikecont.EMPRESA ");
            sql.Append(" WHERE EmpresaId = ?");

            IMakeFactory result = _contextManager.Make;

            result.AddParameter("p0", id, DbType.Int32);

            var response = result.Execute(sql.ToString());

            return response > 0;
        }

        /// <inheritdoc />
        public bool Update(StatusIntegracao situacao, int empresaIntegracaoId)
        {
            // Writes the new situation and resets the command to Vazio in one statement. The three
            // parameters are added in marker order: SituacaoId, IntegracaoComandoId, EmpresaId.
            var sql = new StringBuilder();

            sql.Append("UPDATE belvevikecont.EMPRESA ");
            sql.Append(" SET ");
            sql.Append(" SituacaoId = ? ");
            sql.Append(" ,IntegracaoComandoId = ? ");
            sql.Append(" WHERE EmpresaId = ?");

            IMakeFactory result = _contextManager.Make;
            result.AddParameter("p0", situacao, DbType.Int32);
            result.AddParameter("p1", ComandoIntegracao.Vazio, DbType.Int32);
            result.AddParameter("p2", empresaIntegracaoId, DbType.Int32);

            var response = result.Execute(sql.ToString());

            // A zero affected-row count, for example for an unknown empresaIntegracaoId, yields
            // false.
            return response > 0;
        }
    }
}
