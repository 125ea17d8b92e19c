/*
 * Stores termination notifications received from an API in the NotificacaoRescisao table, and
 * reads or deletes them. SalvarNotificacao maps the response to an entity marked
 * NotificacaoEnviada and validates it. It then deletes any row for the same company and employee
 * still at that status, looks up the internal termination-reason id and inserts the new row. Each
 * database call runs through SqlRetryHelper.ExecuteAndCapture on a context taken from
 * _contextManager.Make. The private steps catch and log their own exceptions, so one failed step
 * does not stop the ones after it.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;
using FluentValidation;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.NotificacaoDeRescisao
{
    public class NotificacaoDeRescisaoRepository : IIntegracaoNotificacaoDeRescisaoRepository
    {
        private readonly IContextManager _contextManager;
        /// <summary>
        /// Runs before any database access; an entity that fails it is logged and never written.
        /// </summary>
        private readonly IValidator<IntegracaoNotificacaoDeRescisao> _validation;
        private readonly ILogging _logging;

        public NotificacaoDeRescisaoRepository(IContextManager contextManager, ILogging logging, IValidator<IntegracaoNotificacaoDeRescisao> validation)
        {
            _contextManager = contextManager;
            _logging = logging;
            _validation = validation;
        }

        /// <summary>
        /// The only check here is for null, which throws ArgumentNullException. Validation failures
        /// are only logged, so the caller gets no signal that nothing was saved.
        /// </summary>
        public void SalvarNotificacao(ApiNotificacaoDeRescisaoResponse notificacao)
        {
            if (notificacao is null)
            {
                throw new ArgumentNullException(nameof(notificacao), "O parâmetro 'notificacao' não pode ser nulo.");
            }

            var integracaoNotificacao = MapearRespostaApiParaEntidade(notificacao);

            ValidarESalvarNotificacao(integracaoNotificacao);
        }

        /// <summary>
        /// Every field is copied one-to-one except the status, which is always NotificacaoEnviada
        /// whatever the response holds. TipoDesligamento still carries the external code here; the
        /// insert stores the looked-up internal id instead.
        /// </summary>
        private IntegracaoNotificacaoDeRescisao MapearRespostaApiParaEntidade(ApiNotificacaoDeRescisaoResponse notificacao)
        {
            return new IntegracaoNotificacaoDeRescisao
            {
                EmpresaCodigo = notificacao.EmpresaExternoId,
                FuncionarioCodigo = notificacao.FuncionarioExternoId,
                Documento = notificacao.Documento,
                TipoAviso = notificacao.TipoAvisoPrevio,
                Emissor = notificacao.Emissor,
                SolicitacaoData = notificacao.Solicitacao,
                Simulacao = notificacao.Simulacao,
                TipoDesligamento = notificacao.TipoDesligamentoId,
                StatusNotificacao = (int)StatusIntegracao.NotificacaoEnviada,
            };
        }

        /// <summary>
        /// The order is validate, find and delete any pending row, resolve the reason id, then
        /// insert.
        /// </summary>
        private void ValidarESalvarNotificacao(IntegracaoNotificacaoDeRescisao integracaoNotificacao)
        {
            var validationFailure = _validation.Validate(integracaoNotificacao);

            if (!validationFailure.IsValid)
            {
                // All validation messages are joined with newlines into one logged entry.
                var erros = validationFailure.Errors.Select(erro => erro.ErrorMessage).ToList();
                _logging.TrackException(this.GetType().Name, string.Join(Environment.NewLine, erros));
                return;
            }

            #region Buscando pelo registro que será inserido

            // Deleting before inserting means a resent notification replaces the earlier pending
            // row instead of adding a second one.
            if (VerificarIncluirNotificacao(integracaoNotificacao))
            {
                ApagarNotificacao(integracaoNotificacao);
            }

            #endregion

            // Yields 0 when the code has no match or the lookup fails, and the insert still goes
            // ahead with that 0.
            var idMotivoDesligamento = RetornarIdMotivoDesligamento(integracaoNotificacao);

            IncluirNotificacaoNoBanco(integracaoNotificacao, idMotivoDesligamento);
        }

        /// <summary>
        /// Returns true when any row matches this company, employee and status NotificacaoEnviada.
        /// On an exception it logs and returns false, so the delete is skipped but the insert still
        /// runs.
        /// </summary>
        private bool VerificarIncluirNotificacao(IntegracaoNotificacaoDeRescisao integracaoNotificacao)
        {
            try
            {
                var sql = new StringBuilder();

                sql.Append("SELECT StatusNotificacao FROM NotificacaoRescisao ");
                // The ? markers are positional and take p0, p1, p2 in the order they are added.
                sql.Append($"WHERE EmpresaCodigo = ? AND ");
                sql.Append($"FuncionarioCodigo = ? AND ");
                sql.Append($"StatusNotificacao = ?");

                // Rows are mapped to the entity only so they can be counted; just their presence
                // matters.
                return SqlRetryHelper.ExecuteAndCapture(() => _contextManager.Make
                    .AddParameter("p0", integracaoNotificacao.EmpresaCodigo, DbType.String)
                    .AddParameter("p1", integracaoNotificacao.FuncionarioCodigo, DbType.String)
                    .AddParameter("p2", StatusIntegracao.NotificacaoEnviada, DbType.Int32)
                    .Include<IntegracaoNotificacaoDeRescisao>()
                    .Read(sql.ToString()).ToList().Any());
            }
            catch (Exception ex)
            {
                _logging.TrackException(this.GetType().Name, ex.ToString());
                _logging.Debug(this.GetType().Name, "Erro ao salvar notificação no banco: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Only rows at status NotificacaoEnviada are removed; rows for the same pair at other
        /// statuses stay.
        /// </summary>
        private void ApagarNotificacao(IntegracaoNotificacaoDeRescisao integracaoNotificacao)
        {
            try
            {
                var sql = new StringBuilder();

                sql.Append("DELETE FROM NotificacaoRescisao ");
                sql.Append($"WHERE EmpresaCodigo = ? AND ");
                sql.Append($"FuncionarioCodigo = ? AND ");
                sql.Append($"StatusNotificacao = ?");

                // The converted result of Execute is discarded, so an unsuccessful delete is
                // invisible to ValidarESalvarNotificacao.
                SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", integracaoNotificacao.EmpresaCodigo, DbType.String)
                    .AddParameter("p1", integracaoNotificacao.FuncionarioCodigo, DbType.String)
                    .AddParameter("p2", StatusIntegracao.NotificacaoEnviada, DbType.Int32)
                    .Execute(sql.ToString())));
            }
            catch (Exception ex)
            {
                _logging.TrackException(this.GetType().Name, ex.ToString());
                _logging.Debug(this.GetType().Name, "Erro ao salvar notificação no banco: " + ex.Message);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failed insert after a successful delete leaves no
        /// pending row for that pair.
        /// </summary>
        private void IncluirNotificacaoNoBanco(IntegracaoNotificacaoDeRescisao integracaoNotificacao, int idMotivoDesligamento)
        {
            try
            {
                var sql = new StringBuilder();

                sql.Append("INSERT INTO NotificacaoRescisao ");
                sql.Append($"(EmpresaCodigo, FuncionarioCodigo, ");
                sql.Append($"Documento, TipoAviso, Emissor, SolicitacaoData, ");
                sql.Append($"Simulacao, TipoDesligamento, StatusNotificacao) ");
                // Nine markers match the nine parameters below, which must keep this column order
                // because binding is positional.
                sql.Append("VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)");

                SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", integracaoNotificacao.EmpresaCodigo, DbType.String)
                    .AddParameter("p1", integracaoNotificacao.FuncionarioCodigo, DbType.String)
                    .AddParameter("p2", integracaoNotificacao.Documento, DbType.String)
                    .AddParameter("p3", integracaoNotificacao.TipoAviso, DbType.String)
                    .AddParameter("p4", integracaoNotificacao.Emissor, DbType.String)
                    .AddParameter("p5", integracaoNotificacao.SolicitacaoData, DbType.Date)
                    .AddParameter("p6", integracaoNotificacao.Simulacao, DbType.Int32)
                    .AddParameter("p7", idMotivoDesligamento, DbType.Int32)
                    .AddParameter("p8", StatusIntegracao.NotificacaoEnviada, DbType.Int32)
                    .Execute(sql.ToString())));
            }
            catch (Exception ex)
            {
                _logging.TrackException(this.GetType().Name, ex.ToString());
                _logging.Debug(this.GetType().Name, "Erro ao salvar notificação no banco: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps the external termination code to MotivoDesligamentoId. FirstOrDefault returns 0
        /// when no row matches. For example, a TipoDesligamento of 7 with no MotivoDesligCodigo 7
        /// in the table makes the insert store 7's lookup result, 0.
        /// </summary>
        private int RetornarIdMotivoDesligamento(IntegracaoNotificacaoDeRescisao integracaoNotificacao)
        {
            try
            {
                var context = _contextManager.Make;
                var sql = $@"
                            SELECT  
	                            MD.MotivoDesligamentoId
                            FROM MotivoDesligamento AS MD
                            WHERE MD.MotivoDesligCodigo = ? ";

                // The parameter is attached to this context before the lambda, which reuses the
                // same context object for the read.
                context.AddParameter("p0", integracaoNotificacao.TipoDesligamento, DbType.Int32);

                return SqlRetryHelper.ExecuteAndCapture(() => context
                    .Include<int>().Read(sql).ToList().FirstOrDefault());
            }
            catch (Exception ex)
            {
                _logging.TrackException(this.GetType().Name, ex.ToString());
                _logging.Debug(this.GetType().Name, "Erro ao salvar notificação no banco: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns every row with no filter on status, company or employee. Unlike the other
        /// methods there is no catch here, so any exception that leaves SqlRetryHelper reaches the
        /// caller.
        /// </summary>
        public IEnumerable<IntegracaoNotificacaoDeRescisao> GetNotificacaoDeRescisao()
        {
            var sql = new StringBuilder();
            var context = _contextManager.Make;

            sql.Append("SELECT");
            sql.Append(" NotificaRescisaoId, ");
            sql.Append(" EmpresaCodigo, ");
            sql.Append(" FuncionarioCodigo, ");
            sql.Append(" Documento, ");
            sql.Append(" TipoAviso, ");
            sql.Append(" Emissor, ");
            sql.Append(" SolicitacaoData, ");
            sql.Append(" Simulacao, ");
            sql.Append(" TipoDesligamento, ");
            sql.Append(" StatusNotificacao ");
            sql.Append(" From NotificacaoRescisao ");

            return SqlRetryHelper.ExecuteAndCapture(() => context
                    .Include<IntegracaoNotificacaoDeRescisao>()
                    .Read(sql.ToString()).ToList());
        }

        /// <summary>
        /// Deletes every row for the pair, whatever its status, in the schema-qualified table. The
        /// result of Execute is converted to bool; an exception is logged and yields false.
        /// </summary>
        public bool Remover(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                var sql = $"DELETE FROM BELVEVIKECONT.NotificacaoRescisao WHERE EmpresaCodigo = ? AND FuncionarioCodigo = ?";

                return SqlRetryHelper.ExecuteAndCapture(() => Convert.ToBoolean(_contextManager.Make
                    .AddParameter("p0", empresaCodigo, DbType.String)
                    .AddParameter("p1", funcionarioCodigo, DbType.String)
                    .Execute(sql.ToString())));
            }
            catch (Exception ex)
            {
                _logging.TrackException(this.GetType().Name, ex);
                return false;
            }
        }
    }
}
