/*
 * Reads employees with a pending integration command and combines the integration table with
 * payroll employee data reshaped into formatted strings. It can also record an outcome or remove
 * an employee row. GetIntegracoes selects Funcionarios rows whose IntegracaoComandoId differs from
 * ComandoIntegracao.NaoIntegrado. Update stores a status and resets the command to NaoIntegrado so
 * the row stops matching. Delete removes rows for a company and employee code pair. Each method
 * runs its command through SqlRetryHelper.ExecuteAndCapture and logs failures, returning false or
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Funcionarios
{
    public class IntegracaoFuncionarioRepository : IIntegracaoFuncionarioRepository
    {
        #region Fields

        private readonly ILogging _logging;
        private readonly IContextManager _contextManager;

        #endregion

        #region ctor

        public IntegracaoFuncionarioRepository(ILogging logging, IContextManager contextManager)
        {
            _logging = logging;
            _contextManager = contextManager;
        }

        #endregion

        #region Implementation of IIntegracaoFuncionarioRepository

        public bool Delete(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                // Both codes are bound as strings in marker order, company first. Every row with
                // that pair is deleted, and the result is the Execute value converted to bool.
                string sql = "DELETE FROM BELVEVIKECONT.Funcionarios WHERE EmpresaCodigo = ? AND FuncionarioCodigo = ?";
                return SqlRetryHelper.ExecuteAndCapture(() => Convert
                    .ToBoolean(_contextManager.Make
                                              .AddParameter("p0", empresaCodigo, DbType.String)
                                              .AddParameter("p1", funcionarioCodigo, DbType.String)
                                              .Execute(sql.ToString())));
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                return false;
            }
        }

        /// <summary>
        /// enderecoProemp is placed verbatim in front of FOLHA in the two payroll table names, so
        /// its text must complete a valid table reference; an empty string leaves
        /// FOLHA.folGpsFuncionario and FOLHA.folGpsFuncCompl. The inner join to Empresa keeps only
        /// employees of known companies. Contratos and both payroll tables are left-joined on
        /// company and employee code, so an employee without those rows is still returned with null
        /// columns. An employee with several matching contracts appears once per contract.
        /// </summary>
        public IList<IntegracaoFuncionario> GetIntegracoes(string enderecoProemp)
        {
            try
            {
                // The command text runs a SET OWNER statement ahead of the SELECT.
                // CarteiraDeTrabalho takes the first seven characters of CarteiraProfNumeroSe, and
                // Serie takes the first two of its last five, so 'ABCDEFGHIJ' gives 'ABCDEFG' and
                // 'FG'. Both are '' when the trimmed value is blank or exactly '.-'. Identidade
                // has hyphens and dots removed. Each phone is DDD and number joined with no
                // separator. Rua and OrgaoEmissorIdentidade join two parts with a space.
                var make = _contextManager.Make;
                    // DivisaoRH is split into three groups of three characters joined by dots, so
                    // '123456789' becomes '123.456.789'. Each date column is read as year
                    // (characters 1 to 4), month (5 to 6) and day (7 to 8) and rebuilt as an ISO
                    // 8601 string at midnight with a fixed -03:00 offset. A value that is blank
                    // after trimming gives '' instead. Nacionalidade and Pais fall back to the
                    // literal '105' when blank.
                    var sql = 
                       $@"
    SET OWNER = '<OWNER_NAME>';
    SELECT EFN.FuncionarioId, EFN.EmpresaCodigo, LTRIM(RTRIM(EFN.EmpresaCodigo)) EmpresaExternoId,
        IF(LENGTH(LTRIM(RTRIM(FN.DivisaoRH))) <=0, '',
            SUBSTRING(FN.DivisaoRH, 1, 3) + '.' +
            SUBSTRING(FN.DivisaoRH, 4, 3) + '.' +
            SUBSTRING(FN.DivisaoRH, 7, 3)) DepartamentoExternoId,
        LTRIM(RTRIM(FN.AdmissaoCodigoSindic)) SindicatoExternoId, LTRIM(RTRIM(EFN.FuncionarioCodigo)) ExternoId,
        LTRIM(RTRIM(EFN.FuncionarioCodigo)) Codigo, LTRIM(RTRIM(FN.CpfNumero)) Cpf,
        LTRIM(RTRIM(FN.FuncionarioNome)) Nome,
        IF(LENGTH(LTRIM(RTRIM(FN.AdmissaoData))) <=0, '',
            SUBSTRING(FN.AdmissaoData, 1, 4) + '-' + 
            SUBSTRING(FN.AdmissaoData, 5, 2) + '-' + 
            SUBSTRING(FN.AdmissaoData, 7, 2) + 'T00:00:00.0000000-03:00') DataAdmissao,
        IF(LENGTH(LTRIM(RTRIM(FN.AdmissaoData))) <=0, '',
            SUBSTRING(FN.AdmissaoData, 1, 4) + '-' + 
            SUBSTRING(FN.AdmissaoData, 5, 2) + '-' + 
            SUBSTRING(FN.AdmissaoData, 7, 2) + 'T00:00:00.0000000-03:00') Admissao,
        IF(LENGTH(LTRIM(RTRIM(FN.DemissaoData))) <=0, '',
            SUBSTRING(FN.DemissaoData, 1, 4) + '-' + 
            SUBSTRING(FN.DemissaoData, 5, 2) + '-' + 
            SUBSTRING(FN.DemissaoData, 7, 2) + 'T00:00:00.0000000-03:00') Demissao,
        IF(LENGTH(LTRIM(RTRIM(FN.NascimentoData))) <=0, '',
            SUBSTRING(FN.NascimentoData, 1, 4) + '-' + 
            SUBSTRING(FN.NascimentoData, 5, 2) + '-' + 
            SUBSTRING(FN.NascimentoData, 7, 2) + 'T00:00:00.0000000-03:00') Nascimento,
        LTRIM(RTRIM(FN.Tiposalario)) FormaDePagamento,
        EFN.InicioAfastamento Afastamento, EFN.FimAfastamento Retorno,
        LTRIM(RTRIM(EFN.DescricaoAfastamento)) AfastamentoDescricao,
        LTRIM(RTRIM(FN.Email)) Email, LTRIM(RTRIM(FN.EstadoCivil)) EstadoCivil,
        IF(LENGTH(LTRIM(RTRIM(FN.Nacionalidade))) <=0, '105',
            LTRIM(RTRIM(FN.Nacionalidade))) Nacionalidade,
        LTRIM(RTRIM(FC.NascimentoUF)) Naturalidade, LTRIM(RTRIM(FN.PisNumero)) Pis,
        IF(LTRIM(RTRIM(FN.CarteiraProfNumeroSe)) = '.-', '',
            IF(LENGTH(LTRIM(RTRIM(FN.CarteiraProfNumeroSe))) <=0, '',
            LEFT(FN.CarteiraProfNumeroSe, 7))) CarteiraDeTrabalho,
        IF(LENGTH(LTRIM(RTRIM(FN.CarteiraProfDataExpe))) <=0, '',
            SUBSTRING(FN.CarteiraProfDataExpe, 1, 4) + '-' + 
            SUBSTRING(FN.CarteiraProfDataExpe, 5, 2) + '-' + 
            SUBSTRING(FN.CarteiraProfDataExpe, 7, 2) + 'T00:00:00.0000000-03:00') EmissaoCarteiraDeTrabalho,
        IF(LTRIM(RTRIM(FN.CarteiraProfNumeroSe)) = '.-', '',
            IF(LENGTH(LTRIM(RTRIM(FN.CarteiraProfNumeroSe))) <=0, '',
            LEFT(RIGHT(FN.CarteiraProfNumeroSe, 5), 2))) Serie,
        LTRIM(RTRIM(REPLACE(REPLACE(FN.RgNumero, '-', ''), '.', ''))) Identidade,
        IF(LENGTH(LTRIM(RTRIM(FN.RgDataEmissao))) <=0, '',
            SUBSTRING(FN.RgDataEmissao, 1, 4) + '-' + 
            SUBSTRING(FN.RgDataEmissao, 5, 2) + '-' + 
            SUBSTRING(FN.RgDataEmissao, 7, 2) + 'T00:00:00.0000000-03:00') EmissaoIdentidade,
        LTRIM(RTRIM(FN.EnderecoCep)) Cep,
        LTRIM(RTRIM(FN.EnderecoTipoLogradou)) + ' ' + LTRIM(RTRIM(FN.EnderecoNomeLogradou)) Rua,
        LTRIM(RTRIM(FN.EnderecoNumero)) Numero, LTRIM(RTRIM(FN.EnderecoComplemento)) Complemento,
        LTRIM(RTRIM(FN.EnderecoBairro)) Bairro, LTRIM(RTRIM(FN.EnderecoMunicipio)) Cidade,
        LTRIM(RTRIM(FN.EnderecoUf)) Estado,
        IF(LENGTH(LTRIM(RTRIM(FC.ResidExtCodigoPais))) <= 0, '105',
            LTRIM(RTRIM(FC.ResidExtCodigoPais))) Pais,
        LTRIM(RTRIM(FN.FuncaoDescricao)) NomeFuncao, LTRIM(RTRIM(FN.TelefoneDDD)) + LTRIM(RTRIM(FN.TelefoneNumero)) Telefone,
        LTRIM(RTRIM(FN.CelularDDD)) + LTRIM(RTRIM(FN.CelularNumero)) TelefoneCelular,
        LTRIM(RTRIM(FN.Sexo)) Sexo, LTRIM(RTRIM(FN.RgOrgaoEmissor)) + ' ' + LTRIM(RTRIM(FN.RgUf)) OrgaoEmissorIdentidade,
        FN.SalarioBaseAtual SalarioBase, FC.JornadaCodigo,
        EFN.IntegracaoComandoId, EFN.SituacaoId SituacaoIntegracaoId, CO.Vencimento VencimentoExperiencia,
        CO.Prorrogacao ProrrogacaoExperiencia
    FROM BELVEVIKECONT.Funcionarios EFN 
    INNER JOIN BELVEVIKECONT.Empresa EE ON EE.Codigo = EFN.EmpresaCodigo
    LEFT JOIN BELVEVIKECONT.Contratos CO ON CO.EmpresaCodigo = EFN.EmpresaCodigo AND
        CO.FuncionarioCodigo = EFN.FuncionarioCodigo
    LEFT JOIN {enderecoProemp}FOLHA.folGpsFuncionario FN  ON FN.EmpresaCodigo = EFN.EmpresaCodigo AND
        FN.FuncionarioCodigo = EFN.FuncionarioCodigo
    LEFT JOIN {enderecoProemp}FOLHA.folGpsFuncCompl FC ON FC.EmpresaCodigo = EFN.EmpresaCodigo AND 
        FC.FuncionarioCodigo = EFN.FuncionarioCodigo 
    WHERE EFN.IntegracaoComandoId <> ?";

                make.AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32);
                // Only the Read runs inside SqlRetryHelper.ExecuteAndCapture. The single parameter
                // was added to make beforehand and fills the ? in the final WHERE.
                return SqlRetryHelper.ExecuteAndCapture(() => make.Include<IntegracaoFuncionario>().Read(sql).ToList());
            }
            catch (Exception e)
            {
                // Any exception reaching this point is logged and yields an empty list, which
                // looks the same as having no pending employees.
                _logging.TrackException(GetType().Name, e);
                return new List<IntegracaoFuncionario>();
            }
        }

        public bool Update(StatusIntegracao statusIntegracao, long funcionarioId)
        {
            try
            {
                string sql = @"UPDATE BELVEVIKECONT.Funcionarios SET
                                  IntegracaoComandoId = ?,
                                  SituacaoId = ?
                               WHERE FuncionarioId = ?";
                // The delegate rebuilds the command from _contextManager.Make on each run and
                // binds the reset command, the status and the employee id in the order of the ?
                // markers.
                return SqlRetryHelper.ExecuteAndCapture(() => Convert
                    .ToBoolean(_contextManager.Make
                                              .AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32)
                                              .AddParameter("p1", statusIntegracao, DbType.Int32)
                                              .AddParameter("p2", funcionarioId, DbType.Int32)
                                              .Execute(sql.ToString())));
            }
            catch (Exception e)
            {
                // Failure is logged and returned as false.
                _logging.TrackException(GetType().Name, e);
                return false;
            }
        }

        #endregion

    }
}
