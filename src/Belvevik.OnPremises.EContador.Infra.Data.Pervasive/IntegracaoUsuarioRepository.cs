/*
 * Reads and updates user integration entries in belvevikecont.USUARIO, joining them with user data
 * in a schema derived from ProempConfig, and reads the company-user links in
 * belvevikecont.PermissaoEmp. GetUsuarios returns entries whose IntegracaoComandoId is not
 * ComandoIntegracao.Vazio. Update sets a new SituacaoId while resetting the command to Vazio, so
 * an updated entry no longer appears in GetUsuarios. The two link queries return single-column
 * string lists. All reads materialize inside SqlRetryHelper.ExecuteAndCapture, while Remove and
 * Update call Execute directly.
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
    /// Implementa um repositorio de IntegracaoUsuario.
    /// </summary>
    public class IntegracaoUsuarioRepository : IIntegracaoUsuarioRepository
    {
        /// <summary>
        /// Objeto que representa o gerenciador do Entity.
        /// </summary>
        private readonly IContextManager _contextManager;

        /// <summary>
        /// Cria uma instancia da classe <see cref="IntegracaoUsuarioRepository"/>.
        /// </summary>
        /// <param name="contextManager">referência do objeto que representa o gerenciador do Entity.</param>
        public IntegracaoUsuarioRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        /// <inheritdoc />
        public int Add(IntegracaoUsuario entity)
        {
            return 1;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetUsuarioEmpresas(int idUsuario)
        {
            // Lists the CodigoEmpresa values linked to a user in PermissaoEmp, keeping only
            // companies whose empresa row has SituacaoId equal to StatusIntegracao.Falha.
            var sql = new StringBuilder();

            sql.Append(" select CodigoEmpresa ");
            sql.Append(" from belvevikecont.PermissaoEmp p ");
            sql.Append(" INNER JOIN belvevikecont.empresa e on e.codigo= p.CodigoEmpresa ");
            sql.Append(" WHERE p.UsuarioId = ?");
            sql.Append(" AND E.SITUACAOID = ?");


            IMakeFactory result = _contextManager.Make;

            result.AddParameter("p0", idUsuario, DbType.Int32);
            // The order p0 then p1 matches the UsuarioId and SituacaoId markers in the text.
            result.AddParameter("p1", StatusIntegracao.Falha, DbType.Int32);

            return SqlRetryHelper.ExecuteAndCapture(() =>
            result
               .Include<string>()
               .Read(sql.ToString())
               .ToList());
        }

        /// <summary>
        /// Lists UsuarioId values from PermissaoEmp for one CodigoEmpresa; the inner join keeps
        /// only links whose user also exists in belvevikecont.usuario.
        /// </summary>
        public IEnumerable<string> GetEmpresaUsuarios(int idEmpresa)
        {
            var sql = new StringBuilder();

            sql.Append(" select p.UsuarioId ");
            sql.Append(" from belvevikecont.PermissaoEmp p ");
            sql.Append(" INNER JOIN belvevikecont.usuario e on e.UsuarioId = p.UsuarioId ");           
            sql.Append(" WHERE p.CodigoEmpresa = ?");
          

            IMakeFactory result = _contextManager.Make;
            
            result.AddParameter("p0", idEmpresa, DbType.Int32);
          

            return SqlRetryHelper.ExecuteAndCapture(() =>
            result
               .Include<string>()
               .Read(sql.ToString())
               .ToList());
        }

        /// <inheritdoc />
        public IEnumerable<IntegracaoUsuario> GetUsuarios(List<ProempConfig> lstProemp)
        {
            var usuarios = new StringBuilder();
            IMakeFactory result = _contextManager.Make;
            // The schema name is the first character of the first ProempConfig's BelvevikWin
            // followed by "belvevik", so a BelvevikWin of "D:\win" gives "Dbelvevik". An empty
            // list throws at lstProemp[0], and an empty BelvevikWin throws at Substring.
            string sProemp = lstProemp[0].BelvevikWin.Substring(0, 1).ToString() + "belvevik";

            usuarios.Append(" SELECT ");
            usuarios.Append(" c.usuarioId as Id, ");
            usuarios.Append(" c.IntegracaoComandoId as IntegracaoComando, ");
            usuarios.Append(" c.SituacaoId as Situacao, ");
            // Text fields are trimmed and cut to fixed widths: Nome to 150 characters, ExternoId
            // and Email to 100.
            usuarios.Append(" left(rtrim(ltrim(a.codigo)), 100) AS ExternoId, ");
            usuarios.Append(" left(rtrim(ltrim(a.nome)), 150) as Nome, ");
            usuarios.Append(" null as Ativo, ");
            usuarios.Append(" left(rtrim(ltrim(b.conta_email)), 100) as Email, ");
            usuarios.Append(" a.senha_1 as Senha ");
            usuarios.Append(" from " + sProemp + ".proope a ");
            // The left join keeps operators without a proopecpl row, whose Email is then null. The
            // inner join keeps only operators that have a belvevikecont.usuario entry with the
            // same codigo.
            usuarios.Append(" left join " + sProemp + ".proopecpl b on b.codigo = a.codigo ");
            usuarios.Append(" inner join belvevikecont.usuario c on c.codigo = a.codigo ");
            usuarios.Append(" WHERE C.IntegracaoComandoID <> ?");

            // Excludes entries whose command is ComandoIntegracao.Vazio.
            result.AddParameter("p0", ComandoIntegracao.Vazio, DbType.Int32);

            return SqlRetryHelper.ExecuteAndCapture(() => result
                                                           .Include<IntegracaoUsuario>()
                                                           .Read(usuarios.ToString())
                                                           .ToList());
        }

        /// <inheritdoc />
        public bool Remove(int id)
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM belvevikecont.USUARIO ");
            sql.Append(" WHERE UsuarioId = ?");

            IMakeFactory result = _contextManager.Make;

            result.AddParameter("p0", id, DbType.Int32);

            // Runs the delete through Execute with true as a second argument. Convert.ToBoolean
            // then turns the returned integer into the result: any nonzero value gives true and
            // zero gives false.
            var response = result.Execute(sql.ToString(), true);

            return Convert.ToBoolean(response);
        }

        /// <inheritdoc />
        public bool Update(StatusIntegracao situacao, int usuarioIntegracaoId)
        {
            // Sets the situation and resets IntegracaoComandoId to Vazio in one statement. The
            // parameters follow marker order: SituacaoId, IntegracaoComandoId, UsuarioId.
            var sql = new StringBuilder();

            sql.Append("UPDATE belvevikecont.USUARIO ");
            sql.Append(" SET ");
            sql.Append(" SituacaoId = ?, ");
            sql.Append(" IntegracaoComandoId = ? ");
            sql.Append(" WHERE UsuarioId = ?");

            IMakeFactory result = _contextManager.Make;
            result.AddParameter("p0", situacao, DbType.Int32);
            result.AddParameter("p1", ComandoIntegracao.Vazio, DbType.Int32);
            result.AddParameter("p2", usuarioIntegracaoId, DbType.Int32);

            var response = result.Execute(sql.ToString());

            // Returns true only if at least one row was updated.
            return response > 0;
        }
    }
}
