/*
 * Builds the vacation position for one acquisition period in which no vacation was taken.
 * RetornarPeriodoAquisitivoSemFerias first lets a suspension lookup replace the period bounds and
 * caps the end at the reference date. It then hands that window to PopularPeriodo, which fills
 * company and employee data and chains the injected handlers: days of right and avos, leave,
 * absences, lost days, balance and situation, each feeding the next. Back in the public method,
 * the concession date, the shown end and the situation are settled against the full, uncapped end.
 */
using System;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoAquisitivoSemFeriasAppServiceHandler : IPeriodoAquisitivoSemFeriasAppServiceHandler
    {
        private readonly IDiasDireitoAppServiceHandler _diasDireitoAppServiceHandler;
        private readonly IFaltasAppServiceHandler _faltasAppServiceHandler;
        private readonly IDiasPerdidosAppServiceHandler _diasPerdidosAppServiceHandler;
        private readonly ISaldoAppServiceHandler _saldoAppServiceHandler;
        private readonly ISituacaoAppServiceHandler _situacaoAppServiceHandler;
        private readonly IConcessaoAppServiceHandler _concessaoAppServiceHandler;
        private readonly IAfastamentoAppServiceHandler _afastamentoAppServiceHandler;
        private readonly IPeriodoComSuspensaoAppServiceHandler _periodoComSuspensaoAppServiceHandler;

        public PeriodoAquisitivoSemFeriasAppServiceHandler(
            IDiasDireitoAppServiceHandler diasDireitoAppServiceHandler,
            IFaltasAppServiceHandler faltasAppServiceHandler,
            IDiasPerdidosAppServiceHandler diasPerdidosAppServiceHandler,
            ISaldoAppServiceHandler saldoAppServiceHandler,
            ISituacaoAppServiceHandler situacaoAppServiceHandler,
            IConcessaoAppServiceHandler concessaoAppServiceHandler,
            IAfastamentoAppServiceHandler afastamentoAppServiceHandler,
            IPeriodoComSuspensaoAppServiceHandler periodoComSuspensaoAppServiceHandler)
        {
            _diasDireitoAppServiceHandler = diasDireitoAppServiceHandler;
            _faltasAppServiceHandler = faltasAppServiceHandler;
            _diasPerdidosAppServiceHandler = diasPerdidosAppServiceHandler;
            _saldoAppServiceHandler = saldoAppServiceHandler;
            _situacaoAppServiceHandler = situacaoAppServiceHandler;
            _concessaoAppServiceHandler = concessaoAppServiceHandler;
            _afastamentoAppServiceHandler = afastamentoAppServiceHandler;
            _periodoComSuspensaoAppServiceHandler = periodoComSuspensaoAppServiceHandler;
        }

        /// <summary>
        /// Throws ArgumentNullException with an empty parameter name when empresa, funcionario or
        /// parameter is null. The period arguments are only a starting point, since a suspension
        /// can move both bounds before anything is computed.
        /// </summary>
        public FeriasPosicaoViewModel RetornarPeriodoAquisitivoSemFerias(
            string diretorioGps,
            string diretorioTemplate,
            string usuarioGap,
            DateTime periodoInicio,
            DateTime periodoFim,
            EmpresaViewModel empresa,
            FeriasPosicaoFuncionarioViewModel funcionario,
            FeriasPosicaoParameter parameter)
        {
            if (empresa == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de empresa não foi preenchido.");
            }

            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto funcionário não foi preenchido.");
            }

            if (parameter == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            var periodoAquisitivo = GetPeriodoComSuspensao(diretorioGps, diretorioTemplate, periodoInicio, periodoFim, empresa.CodigoEmpresa, funcionario.FuncionarioCodigo);
            periodoInicio = periodoAquisitivo.Inicio;
            periodoFim = periodoAquisitivo.Fim;

            // Figures are computed only up to the reference date. For a period from 2023-03-10 to
            // 2024-03-09 with DataReferencia 2023-12-31, PopularPeriodo works on 2023-03-10 to
            // 2023-12-31.
            var periodoFimExibicao = periodoFim > parameter.DataReferencia
                ? parameter.DataReferencia
                : periodoFim;

            var feriasPosicao = PopularPeriodo(
                diretorioGps,
                diretorioTemplate,
                usuarioGap,
                periodoInicio,
                periodoFimExibicao,
                empresa,
                funcionario);

            // The concession deadline uses the full period end. The exception is when
            // PopularPeriodo cut the end short at a leave return date earlier than both the capped
            // and the full end; then that earlier date is used.
            var periodoFimConcessao = feriasPosicao.PeriodoAquisitivoFim != periodoFimExibicao && feriasPosicao.PeriodoAquisitivoFim < periodoFim
                                        ? feriasPosicao.PeriodoAquisitivoFim
                                        : periodoFim;

            feriasPosicao.DataConcessao = _concessaoAppServiceHandler.RetornarConcessao(periodoFimConcessao, feriasPosicao.Saldo, parameter.ConcessaoLimite);
            feriasPosicao.PeriodoAquisitivoInicio = periodoAquisitivo.Inicio;
            // The shown end goes back to the full period end (2024-03-09 in the example above), so
            // the row covers the whole period. Only a period lost to leave keeps its shortened
            // end. This must run before the situation is revalidated, because
            // GetPeriodoFinalExibicao reads the situation PopularPeriodo set.
            feriasPosicao.PeriodoAquisitivoFim = GetPeriodoFinalExibicao(feriasPosicao, periodoFim, periodoFimExibicao);
            // The situation set by PopularPeriodo is rechecked against the capped end and the end
            // just chosen.
            feriasPosicao.Situacao = _situacaoAppServiceHandler.ValidarFeriasSituacao(feriasPosicao.Situacao, periodoFimExibicao, feriasPosicao.PeriodoAquisitivoFim);
            // The row is marked for adding only when at least one avo was earned or at least one
            // day was lost.
            feriasPosicao.AdicionarFerias = feriasPosicao.Avos > 0 || feriasPosicao.DiasPerdido > 0;

            return feriasPosicao;
        }

        /// <summary>
        /// PopularPeriodo repeats the company and employee null checks but takes no parameters
        /// object, so it does no suspension lookup or reference-date capping: it computes on
        /// exactly the bounds it receives.
        /// </summary>
        public FeriasPosicaoViewModel PopularPeriodo(
            string diretorioGps,
            string diretorioTemplate,
            string usuarioGap,
            DateTime periodoInicio,
            DateTime periodoFim,
            EmpresaViewModel empresa,
            FeriasPosicaoFuncionarioViewModel funcionario)
        {
            if (empresa == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de empresa não foi preenchido.");
            }

            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto funcionário não foi preenchido.");
            }

            // Descanso and abono start at zero and are passed as such to RetornarSaldo below.
            var periodo = new FeriasPosicaoViewModel
            {
                EmpresaCodigo = empresa.CodigoEmpresa,
                EmpresaRazao = empresa.RazaoSocial,
                EmpresaCnpjCpf = empresa.CnpjCpf,

                FuncionarioCodigo = funcionario.FuncionarioCodigo,
                FuncionarioNome = funcionario.FuncionarioNome,
                FuncionarioAdmissao = funcionario.AdmissaoData,
                FuncionarioCpf = funcionario.CpfNumero,
                DivisaoRh = funcionario.DivisaoRH,

                PeriodoAquisitivoInicio = periodoInicio,
                PeriodoAquisitivoFim = periodoFim,
                DiasDescanso = 0,
                DiasAbono = 0,
                DiasQuitado = 0
            };

            //Dias direito
            periodo.DiasDireito = _diasDireitoAppServiceHandler.CalcularDiasDireito(
                diretorioGps,
                diretorioTemplate,
                periodo.EmpresaCodigo,
                periodo.FuncionarioCodigo,
                periodo.PeriodoAquisitivoInicio,
                periodo.PeriodoAquisitivoFim);

            // The avos come from a property on the days-of-right handler rather than from a return
            // value, so this read has to stay after CalcularDiasDireito.
            periodo.Avos = _diasDireitoAppServiceHandler.AvosCalculado;

            //Afastamento
            var afastamento = _afastamentoAppServiceHandler.RetornarFeriasAfastamento(
                diretorioGps,
                diretorioTemplate,
                funcionario.EmpresaCodigo,
                funcionario.FuncionarioCodigo,
                periodo.PeriodoAquisitivoInicio,
                periodo.PeriodoAquisitivoFim);

            periodo.DataRetornoAfastamento = afastamento.DataRetornoAfastamento;
            periodo.DiasAfastados = afastamento.DiasAfastados;
            periodo.PerdeuPeriodo = afastamento.PerdeuPeriodo;

            // When leave makes the period lost and a return date is known, the end moves to that
            // date if it is earlier: end 2023-12-31 with return 2023-08-20 gives 2023-08-20.
            // Absences are then counted only up to this possibly shortened end, while days of
            // right were already computed over the uncut window.
            if (periodo.PerdeuPeriodo)
            {
                if (periodo.DataRetornoAfastamento.HasValue)
                {
                    periodo.PeriodoAquisitivoFim = periodo.DataRetornoAfastamento.Value < periodo.PeriodoAquisitivoFim
                        ? periodo.DataRetornoAfastamento.Value
                        : periodo.PeriodoAquisitivoFim;
                }
            }

            //Faltas
            periodo.Faltas = Convert.ToDouble(_faltasAppServiceHandler.CalcularTotal(
                diretorioGps,
                diretorioTemplate,
                usuarioGap,
                funcionario.EmpresaCodigo,
                funcionario.FuncionarioCodigo,
                periodoInicio,
                periodo.PeriodoAquisitivoFim,
                funcionario.AdmissaoData,
                funcionario.HorasBaseMes));

            //Dias perdido
            periodo.DiasPerdido = _diasPerdidosAppServiceHandler.RetornarDiasPerdidos(
                periodo.Avos, 
                periodo.DiasAfastados, 
                periodo.Faltas, 
                periodo.DiasDireito);

            //Saldo
            periodo.Saldo = _saldoAppServiceHandler.RetornarSaldo(
                periodo.DiasDireito,
                periodo.DiasPerdido,
                periodo.DiasDescanso,
                periodo.DiasAbono);

            //Situacao
            periodo.Situacao = _situacaoAppServiceHandler.RetornarSituacao(
                periodo.Avos, 
                periodo.Saldo,
                periodo.DiasPerdido, 
                periodo.PerdeuPeriodo);

            // Lost days use avos, days on leave, absences and days of right. The balance uses days
            // of right and lost days. The situation uses avos, balance, lost days and the
            // lost-period flag, so these calls must keep their order.
            return periodo;
        }

        /// <summary>
        /// Keeps the shortened end only when the situation is PerdidoAfastamento and the end was
        /// actually cut below both the capped limit and the full end. Every other case shows the
        /// full period end.
        /// </summary>
        private static DateTime GetPeriodoFinalExibicao(FeriasPosicaoViewModel periodo, DateTime periodoFim, DateTime periodoLimite)
        {
            if (periodo.Situacao == Extensions.Enums.SituacaoFerias.PerdidoAfastamento &&
                periodo.PeriodoAquisitivoFim != periodoLimite &&
                periodo.PeriodoAquisitivoFim < periodoFim)
            {
                return periodo.PeriodoAquisitivoFim;
            }

            return periodoFim;
        }

        /// <summary>
        /// Asks the suspension handler about the given window. When it reports a suspension in the
        /// acquisition period, its new start and end replace the inputs; otherwise the inputs come
        /// back unchanged.
        /// </summary>
        private PeriodoAquisitivoViewModel GetPeriodoComSuspensao(string diretorioGps, string diretorioTemplate, DateTime inicio, DateTime fim, string empresaCodigo, string funcionarioCodigo)
        {
            var suspensao = _periodoComSuspensaoAppServiceHandler.RetornarPeriodoComSuspensao(diretorioGps, diretorioTemplate, empresaCodigo, funcionarioCodigo, inicio, fim);

            if (suspensao.PossuiSuspensaoNoPeriodoAquisitivo)
            {
                return new PeriodoAquisitivoViewModel { Inicio = suspensao.NovoInicioPeriodoAquisitivo, Fim = suspensao.NovoFimPeriodoAquisitivo};
            }

            return new PeriodoAquisitivoViewModel { Inicio = inicio, Fim = fim };
        }
    }
}
