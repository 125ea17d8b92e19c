/*
 * Reads and writes vacation-forecast rows in BELVEVIKECONT.PrevisaoFerias and reads payroll data
 * from a per-company schema, all through IContextManager commands with positional ? parameters.
 * Inserts, updates and deletes go through SqlRetryHelper, while reads run once. Every public
 * method catches any exception, logs it through ILogging with the class name and returns a neutral
 * value instead of throwing. Incluir relies on RetornarPeriodoAquisitivo to choose between
 * updating the newest existing row for the same company and employee or inserting a new one.
 * RetornarIntegrado reports whether identical dates are already stored.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.PrevisoesFerias
{
    public class IntegracaoPrevisaoFeriasRepository : IIntegracaoPrevisaoFeriasRepository
    {
        private readonly ILogging _logging;
        private readonly IContextManager _contextManager;

        public IntegracaoPrevisaoFeriasRepository(ILogging logging, IContextManager contextManager)
        {
            _logging = logging;
            _contextManager = contextManager;
        }

        /// <summary>
        /// Allows only ASCII letters, digits and underscores, so "ABC_01" passes while "ABC.01" and
        /// "A B" fail. proemp is spliced into schema names, which cannot be bound as ? parameters,
        /// so it must pass this check first. Regex.IsMatch throws on null, which is why callers
        /// test for empty first.
        /// </summary>
        private static bool IsIdentificadorValido(string valor) =>
            Regex.IsMatch(valor, "^[A-Za-z0-9_]+$");

        /// <summary>
        /// Overwrites the four dates, the command and the status of the row whose PrevisaoFeriasId
        /// equals model.Id, leaving the company and employee codes untouched. Returns false when
        /// the retried call finally fails.
        /// </summary>
        public bool Atualizar(StatusIntegracao statusIntegracao, ComandoIntegracao comandoIntegracao, IntegracaoPrevisaoFerias model)
        {
            try
            {
                // Placeholders are bound by position, so the order of the AddParameter calls below
                // must follow the order of the ? marks; p6, the Id, belongs to the WHERE clause.
                var sql = @"UPDATE BELVEVIKECONT.PrevisaoFerias SET
                                   PerAquisitivoInicio = ?,
                                   PerAquisitivoFim = ?,
                                   DataVencimento = ?,
                                   DataConcessao = ?,
                                   IntegracaoComandoId = ?,
                                   SituacaoId = ?
                               WHERE PrevisaoFeriasId = ?";

                // Make is read inside the lambda, so every retry builds a fresh command with its
                // parameters. If Execute yields an affected-row count, Convert.ToBoolean maps 0 to
                // false and 1 or more to true.
                var executou = SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", model.AquisitivoDe, System.Data.DbType.DateTime)
                    .AddParameter("p1", model.AquisitivoAte, System.Data.DbType.DateTime)
                    .AddParameter("p2", model.Vencimento, System.Data.DbType.DateTime)
                    .AddParameter("p3", model.ConcederAte, System.Data.DbType.DateTime)
                    .AddParameter("p4", comandoIntegracao, System.Data.DbType.Int32)
                    .AddParameter("p5", statusIntegracao, System.Data.DbType.Int32)
                    .AddParameter("p6", model.Id, System.Data.DbType.Int32)
                    .Execute(sql.ToString())));

                return executou;
            }
            catch (Exception exception)
            {
                // Reached when all retries fail, since ExecuteAndCapture rethrows; the failure is
                // logged and reported as false.
                _logging.TrackException(GetType().Name, exception);
                return false;
            }
        }

        public IEnumerable<IntegracaoPrevisaoFerias> GetAutomacoes(string proemp)
        {
            try
            {
                // An empty or invalid proemp yields an empty list rather than a query against a
                // malformed schema name.
                if (string.IsNullOrEmpty(proemp) || !IsIdentificadorValido(proemp))
                    return new List<IntegracaoPrevisaoFerias>();

                // The batch first runs SET OWNER. It then selects employees from the {proemp}FOLHA
                // payroll table who also exist in Funcionarios with SituacaoId Ativo and who are
                // either not Inativo or have a blank DemissaoData. Id = UltimoId keeps, for each
                // company and employee pair, only the Funcionarios row with the highest
                // FuncionarioID, so duplicates collapse to one: rows with ids 7 and 12 keep only
                // 12.
                var sql = $@"
                    SET OWNER = 'OWNER_PASSWORD_PLACEHOLDER';
                    SELECT
		                FN.EmpresaCodigo EmpresaExternoId,
		                FN.FuncionarioCodigo FuncionarioExternoId,
		                IFNULL(EFN.FuncionarioId, -1) Id,
		                IFNULL((SELECT TOP 1 MAX(FuncionarioID) FROM BELVEVIKECONT.Funcionarios WHERE EmpresaCodigo = FN.EmpresaCodigo AND 
		                        FuncionarioCodigo = FN.FuncionarioCodigo) , -1) UltimoId
                    FROM {proemp}FOLHA.folGpsFuncionario FN
                    INNER JOIN BELVEVIKECONT.Funcionarios EFN ON EFN.EmpresaCodigo = FN.EmpresaCodigo AND
                            EFN.FuncionarioCodigo = FN.FuncionarioCodigo
                    WHERE (FN.Condicao <> ? OR LENGTH(LTRIM(RTRIM(FN.DemissaoData))) <= 0) AND EFN.SituacaoId = ? AND Id = UltimoId
                    ORDER BY FN.EmpresaCodigo, FN.FuncionarioCodigo";

                // p0 fills the Condicao test and p1 the SituacaoId test, in that order; Include
                // maps the aliased columns onto IntegracaoPrevisaoFerias.
                var automacoes = _contextManager.Make
                    .AddParameter("p0", CondicaoFuncionario.Inativo, System.Data.DbType.String)
                    .AddParameter("p1", StatusIntegracao.Ativo, System.Data.DbType.Int32)
                    .Include<IntegracaoPrevisaoFerias>()
                    .Read(sql).ToList();

                return automacoes;
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return new List<IntegracaoPrevisaoFerias>();
            }
        }

        public IEnumerable<IntegracaoPrevisaoFerias> GetIntegracoes()
        {
            try
            {
                // Lists every row marked with the Enviar command, ordered by PrevisaoFeriasId; the
                // column aliases line up with the property names of IntegracaoPrevisaoFerias.
                var sql = @"
                        SELECT 
                           PF.PrevisaoFeriasId Id,
                           PF.EmpresaCodigo EmpresaExternoId,
                           PF.FuncionarioCodigo FuncionarioExternoId,
                           PF.PerAquisitivoInicio AquisitivoDe,
                           PF.PerAquisitivoFim AquisitivoAte,
                           PF.DataVencimento Vencimento,
                           PF.DataConcessao ConcederAte
                        FROM BELVEVIKECONT.PrevisaoFerias PF
                        WHERE PF.IntegracaoComandoId = ?
                        ORDER BY Id";

                var integracoes = _contextManager.Make
                    .AddParameter("p0", ComandoIntegracao.Enviar, System.Data.DbType.Int32)
                    .Include<IntegracaoPrevisaoFerias>()
                    .Read(sql).ToList();

                return integracoes;
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return new List<IntegracaoPrevisaoFerias>();
            }
        }

        public bool Incluir(IntegracaoPrevisaoFerias model)
        {
            try
            {
                if (model == null)
                    return false;

                // An existing row for the same company and employee turns this into an update of
                // the newest such row. When the lookup finds nothing, gets empty codes or fails
                // and logs, it returns null and the method falls through to an insert.
                var periodo = RetornarPeriodoAquisitivo(model.EmpresaExternoId, model.FuncionarioExternoId);

                if (periodo != null)
                {
                    // model.Id is overwritten on the caller's object so Atualizar targets that
                    // row; the update sets command Enviar and status Sucesso, the same values an
                    // insert writes.
                    model.Id = periodo.Id;
                    return Atualizar(StatusIntegracao.Sucesso, ComandoIntegracao.Enviar, model);
                }

                // New rows are stored with command Enviar, so GetIntegracoes will list them, and
                // with status Sucesso.
                var sql = @"
                        INSERT INTO BELVEVIKECONT.PrevisaoFerias(
                           EmpresaCodigo,
                           FuncionarioCodigo,
                           PerAquisitivoInicio,
                           PerAquisitivoFim,
                           DataVencimento,
                           DataConcessao,
                           IntegracaoComandoId,
                           SituacaoId)
                        VALUES(?, ?, ?, ?, ?, ?, ?, ?)";

                // The eight parameters follow the column list order; a call that still fails after
                // retries ends in the catch below and returns false.
                var executou = SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", model.EmpresaExternoId, System.Data.DbType.String)
                    .AddParameter("p1", model.FuncionarioExternoId, System.Data.DbType.String)
                    .AddParameter("p2", model.AquisitivoDe, System.Data.DbType.DateTime)
                    .AddParameter("p3", model.AquisitivoAte, System.Data.DbType.DateTime)
                    .AddParameter("p4", model.Vencimento, System.Data.DbType.DateTime)
                    .AddParameter("p5", model.ConcederAte, System.Data.DbType.DateTime)
                    .AddParameter("p6", ComandoIntegracao.Enviar, System.Data.DbType.Int32)
                    .AddParameter("p7", StatusIntegracao.Sucesso, System.Data.DbType.Int32)
                    .Execute(sql.ToString())));

                return executou;
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return false;
            }
        }

        public bool Remover(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                // Deletes every row for the company and employee pair, not only the newest one
                // that RetornarPeriodoAquisitivo would pick.
                var sql = @"DELETE FROM BELVEVIKECONT.PrevisaoFerias WHERE EmpresaCodigo = ? AND FuncionarioCodigo = ?";

                var executou = SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", empresaCodigo, System.Data.DbType.String)
                    .AddParameter("p1", funcionarioCodigo, System.Data.DbType.String)
                    .Execute(sql.ToString())));

                return executou;
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return false;
            }
        }

        public AutomacaoPrevisaoFerias RetornaDadosAutomacao(string proemp, string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                // Any empty argument, or a proemp that fails IsIdentificadorValido, returns null.
                // This is the same value a missing employee or a logged failure yields, so callers
                // cannot tell these cases apart.
                if (string.IsNullOrEmpty(proemp) ||
                    string.IsNullOrEmpty(empresaCodigo) ||
                    string.IsNullOrEmpty(funcionarioCodigo))
                    return null;

                if (!IsIdentificadorValido(proemp))
                    return null;

                // proemp appears twice: as the prefix of the FOLHA schema and as a schema on its
                // own for prg_empresa_btr. Blank HorasBaseMes becomes 0. DivisaoRH is cut into
                // three 3-character groups, so "001002003" becomes "001.002.003". AdmissaoData in
                // YYYYMMDD form becomes YYYY-MM-DD followed by a fixed midnight time with a -03:00
                // offset. Blank values give an empty string.
                var sql = $@"
                        SET OWNER = 'OWNER_PASSWORD_PLACEHOLDER';
                        SELECT TOP 1
		                    FN.EmpresaCodigo AS EmpresaExternoId,
		                    LTRIM(RTRIM(EE.RazSoc)) AS Razao,
		                    LTRIM(RTRIM(EE.CnpjCpf)) AS CnpjCpf,
		                    FN.FuncionarioCodigo AS FuncionarioExternoId,
		                    LTRIM(RTRIM(FN.FuncionarioNome)) AS Nome,
		                    LTRIM(RTRIM(FN.CpfNumero)) AS Cpf,
		                    FN.Condicao AS CondicaoFuncionario,
		                    IF(LENGTH(LTRIM(RTRIM(FN.HorasBaseMes))) <=0, 0,FN.HorasBaseMes) AS HoraBase,
		                    IF(LENGTH(LTRIM(RTRIM(FN.DivisaoRH))) <=0, '',
		                        SUBSTRING(FN.DivisaoRH, 1, 3) + '.' +
		                        SUBSTRING(FN.DivisaoRH, 4, 3) + '.' +
		                        SUBSTRING(FN.DivisaoRH, 7, 3)) AS DepartamentoExternoId,
		                    IF(LENGTH(LTRIM(RTRIM(FN.AdmissaoData))) <=0, '',
		                        SUBSTRING(FN.AdmissaoData, 1, 4) + '-' + 
		                        SUBSTRING(FN.AdmissaoData, 5, 2) + '-' + 
		                        SUBSTRING(FN.AdmissaoData, 7, 2) + 'T00:00:00.0000000-03:00') AS Admissao,
		                    UU.Codigo AS CodigoOperador,
                            NOW() AS DataAtual,
                            EEE.EmpresaId,
                            (SELECT TOP 1 FuncionarioId FROM BELVEVIKECONT.Funcionarios AS EFN 
                                    WHERE EFN.EmpresaCodigo = FN.EmpresaCodigo AND
                                          EFN.FuncionarioCodigo = FN.FuncionarioCodigo)
                            AS FuncionarioId
                        FROM {proemp}FOLHA.folGpsFuncionario AS FN
                        INNER JOIN BELVEVIKECONT.Empresa AS EEE ON EEE.Codigo = FN.EmpresaCodigo 
                        INNER JOIN {proemp}.prg_empresa_btr AS EE ON EE.CodigoBtr = FN.EmpresaCodigo
                        INNER JOIN BELVEVIKECONT.PermissaoEmp AS PE ON PE.CodigoEmpresa = FN.EmpresaCodigo
                        INNER JOIN BELVEVIKECONT.Usuario AS UU ON UU.UsuarioId = PE.UsuarioId
                        WHERE FN.EmpresaCodigo = ? AND FN.FuncionarioCodigo = ?";

                // The inner joins drop the employee when the company is missing from Empresa,
                // prg_empresa_btr or PermissaoEmp. When several users have permission, TOP 1
                // without ORDER BY leaves it to the database which CodigoOperador comes back.
                // FirstOrDefault gives null when nothing matches.
                return _contextManager.Make
                    .AddParameter("p0", empresaCodigo, System.Data.DbType.String)
                    .AddParameter("p1", funcionarioCodigo, System.Data.DbType.String)
                    .Include<AutomacaoPrevisaoFerias>()
                    .Read(sql).ToList().FirstOrDefault();
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return null;
            }
        }

        public bool RetornarIntegrado(IntegracaoPrevisaoFerias model)
        {
            try
            {
                // The result runs opposite to the name: true means no row with these exact codes
                // and four dates exists yet, so the forecast still has to be sent. A null model
                // and any logged failure also return true.
                if (model == null)
                    return true;

                var sql = @"
                        SELECT 
                            PF.PrevisaoFeriasId Id,
                            PF.EmpresaCodigo EmpresaExternoId,
                            PF.FuncionarioCodigo FuncionarioExternoId,
                            PF.PerAquisitivoInicio AquisitivoDe,
                            PF.PerAquisitivoFim AquisitivoAte,
                            PF.DataVencimento Vencimento,
                            PF.DataConcessao ConcederAte
                        FROM BELVEVIKECONT.PrevisaoFerias PF
                        WHERE PF.EmpresaCodigo = ? AND
                              PF.FuncionarioCodigo = ? AND
                              PF.PerAquisitivoInicio = ? AND
                              PF.PerAquisitivoFim = ? AND
                              PF.DataVencimento = ? AND
                              PF.DataConcessao = ?";

                // Matching is exact on all six values, so a change in any single date, such as a
                // new DataConcessao, makes the method return true.
                var integracao = _contextManager.Make
                    .AddParameter("p0", model.EmpresaExternoId, System.Data.DbType.String)
                    .AddParameter("p1", model.FuncionarioExternoId, System.Data.DbType.String)
                    .AddParameter("p2", model.AquisitivoDe, System.Data.DbType.DateTime)
                    .AddParameter("p3", model.AquisitivoAte, System.Data.DbType.DateTime)
                    .AddParameter("p4", model.Vencimento, System.Data.DbType.DateTime)
                    .AddParameter("p5", model.ConcederAte, System.Data.DbType.DateTime)
                    .Include<IntegracaoPrevisaoFerias>()
                    .Read(sql).ToList().Any();

                return !integracao;
            }
            catch (Exception exception)
            {
                _logging.TrackException(GetType().Name, exception);
                return true;
            }
        }

        public IntegracaoPrevisaoFerias RetornarPeriodoAquisitivo(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                // Empty codes return null, which Incluir treats as no existing row.
                if (string.IsNullOrEmpty(empresaCodigo) || 
                    string.IsNullOrEmpty(funcionarioCodigo))
                    return null;

                // TOP 1 with ORDER BY PrevisaoFeriasId DESC picks the newest row when several
                // exist for the pair. The inner join with Empresa hides rows whose company code
                // has no Empresa entry. FuncionarioId comes back null when Funcionarios has no
                // matching employee.
                var sql = @"
                        SELECT TOP 1
                            PF.PrevisaoFeriasId Id,
                            PF.EmpresaCodigo EmpresaExternoId,
                            PF.FuncionarioCodigo FuncionarioExternoId,
                            PF.PerAquisitivoInicio AquisitivoDe,
                            PF.PerAquisitivoFim AquisitivoAte,
                            PF.DataVencimento Vencimento,
                            PF.DataConcessao ConcederAte,
                            EE.EmpresaId,
                            (SELECT TOP 1 FuncionarioId FROM BELVEVIKECONT.Funcionarios AS EFN 
                                    WHERE EFN.EmpresaCodigo = PF.EmpresaCodigo AND
                                          EFN.FuncionarioCodigo = PF.FuncionarioCodigo)
                            AS FuncionarioId
                        FROM BELVEVIKECONT.PrevisaoFerias AS PF
                        INNER JOIN BELVEVIKECONT.Empresa AS EE ON EE.Codigo = PF.EmpresaCodigo 
                        WHERE PF.EmpresaCodigo = ? AND
                              PF.FuncionarioCodigo = ?
                              ORDER BY PF.PrevisaoFeriasId DESC";

                var integracaoprevisaoferia = _contextManager.Make
                    .AddParameter("p0", empresaCodigo, System.Data.DbType.String)
                    .AddParameter("p1", funcionarioCodigo, System.Data.DbType.String)
                    .Include<IntegracaoPrevisaoFerias>()
                    .Read(sql).ToList().FirstOrDefault();

                return integracaoprevisaoferia;
            }
            catch (Exception exception)
            {
                // Errors are logged and reported as null, which makes Incluir insert a new row.
                _logging.TrackException(GetType().Name, exception);
                return null;
            }
        }
    }
}
