/*
 * Assembles the vacation position of one acquisition period that has a vacation record. Company,
 * employee and period data are copied into a FeriasPosicaoViewModel, and separate handlers then
 * supply DiasDireito, Avos, leave, absences, DiasPerdido, balance and status.
 * RetornarPeriodoAquisitivoComFerias builds on PopularFerias, may move the period to dates from a
 * suspension lookup, and then derives the grant date and a status checked against the reference
 * date. Each handler's result feeds a later call, so those inputs fix the order of the steps.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoAquisitivoComFeriasAppServiceHandler : IPeriodoAquisitivoComFeriasAppServiceHandler
    {
        /// <summary>
        /// Thirty days is used twice: as the ceiling for DiasQuitado, and as the DiasDireito level
        /// at which collective vacations still get the suspension lookup.
        /// </summary>
        private const int DIASDIREITOPERIODOCOMPLETO = 30;
        private readonly IDiasPerdidosAppServiceHandler _diasPerdidosAppServiceHandler;
        private readonly ISituacaoAppServiceHandler _situacaoAppServiceHandler;
        private readonly IConcessaoAppServiceHandler _concessaoAppServiceHandler;
        private readonly IAfastamentoAppServiceHandler _afastamentoAppServiceHandler;
        private readonly ISaldoAppServiceHandler _saldoAppServiceHandler;
        private readonly IFaltasAppServiceHandler _faltasAppServiceHandler;
        private readonly IPeriodoComSuspensaoAppServiceHandler _periodoComSuspensaoAppServiceHandler;
        private readonly IDiasDireitoAppServiceHandler _diasDireitoAppServiceHandler;

        public PeriodoAquisitivoComFeriasAppServiceHandler(
            IDiasPerdidosAppServiceHandler diasPerdidosAppServiceHandler,
            ISituacaoAppServiceHandler situacaoAppServiceHandler,
            IConcessaoAppServiceHandler concessaoAppServiceHandler,
            IAfastamentoAppServiceHandler afastamentoAppServiceHandler,
            ISaldoAppServiceHandler saldoAppServiceHandler,
            IFaltasAppServiceHandler faltasAppServiceHandler,
            IPeriodoComSuspensaoAppServiceHandler periodoComSuspensaoAppServiceHandler,
            IDiasDireitoAppServiceHandler diasDireitoAppServiceHandler)
        {
            _diasPerdidosAppServiceHandler = diasPerdidosAppServiceHandler;
            _situacaoAppServiceHandler = situacaoAppServiceHandler;
            _concessaoAppServiceHandler = concessaoAppServiceHandler;
            _afastamentoAppServiceHandler = afastamentoAppServiceHandler;
            _saldoAppServiceHandler = saldoAppServiceHandler;
            _faltasAppServiceHandler = faltasAppServiceHandler;
            _periodoComSuspensaoAppServiceHandler = periodoComSuspensaoAppServiceHandler;
            _diasDireitoAppServiceHandler = diasDireitoAppServiceHandler;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null empresa, funcionario or ferias, checked in that
        /// order. concessaoLimite and dataReferencia are passed unchecked to the grant-date and
        /// status handlers.
        /// </summary>
        public FeriasPosicaoViewModel RetornarPeriodoAquisitivoComFerias(string diretorioGps, string diretorioTemplate, string usuarioGap, FeriasViewModel ferias, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, ConcessaoLimite concessaoLimite, DateTime dataReferencia)
        {
            if (empresa == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de empresas não foi preenchido.");
            }
            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de funcionários não foi preenchido.");
            }
            if (ferias == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de férias não foi preenchido.");
            }

            var feriasPosicaoViewModel = PopularFerias(diretorioGps, diretorioTemplate,usuarioGap, ferias, empresa, funcionario);

            // This uses the period dates and DiasDireito computed by PopularFerias, so it must
            // come after that call. The result is the original period unless a suspension is
            // found.
            var periodoComSuspensao = GetPeriodoComSuspensao(diretorioGps, diretorioTemplate, feriasPosicaoViewModel.PeriodoAquisitivoInicio, feriasPosicaoViewModel.PeriodoAquisitivoFim, empresa.CodigoEmpresa, funcionario.FuncionarioCodigo, ferias.TipoFerias, feriasPosicaoViewModel.DiasDireito);

            // The shifted period is taken only when the raw ferias.SaldoDias is positive, not the
            // recomputed Saldo. Either way, DiasDireito, Faltas and DiasPerdido stay as computed
            // over the original dates.
            if (ferias.SaldoDias > 0)
            {
                feriasPosicaoViewModel.PeriodoAquisitivoInicio = periodoComSuspensao.Inicio;
                feriasPosicaoViewModel.PeriodoAquisitivoFim = periodoComSuspensao.Fim;
            }

            // The grant date and status use the possibly shifted PeriodoAquisitivoFim, so they
            // follow any suspension. The status from PopularFerias is revalidated against
            // dataReferencia rather than recomputed.
            feriasPosicaoViewModel.DataConcessao = _concessaoAppServiceHandler.RetornarConcessao(feriasPosicaoViewModel.PeriodoAquisitivoFim, feriasPosicaoViewModel.Saldo, concessaoLimite);
            feriasPosicaoViewModel.Situacao = _situacaoAppServiceHandler.ValidarFeriasSituacao(feriasPosicaoViewModel.Situacao, dataReferencia, feriasPosicaoViewModel.PeriodoAquisitivoFim);

            return feriasPosicaoViewModel;
        }

        /// <summary>
        /// Public and callable on its own, so it repeats the null checks. It returns a fully
        /// computed position over the period stored in ferias, with no suspension shift.
        /// </summary>
        public FeriasPosicaoViewModel PopularFerias(string diretorioGps, string diretorioTemplate, string usuarioGap, FeriasViewModel ferias, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario)
        {
            if (empresa == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de empresas não foi preenchido.");
            }
            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de funcionários não foi preenchido.");
            }
            if (ferias == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de férias não foi preenchido.");
            }

            var feriasPosicaoViewModel = new FeriasPosicaoViewModel()
            {
                EmpresaCodigo = empresa.CodigoEmpresa,
                EmpresaRazao = empresa.RazaoSocial,
                EmpresaCnpjCpf = empresa.CnpjCpf,
                FuncionarioCodigo = funcionario.FuncionarioCodigo,
                FuncionarioNome = funcionario.FuncionarioNome,
                FuncionarioAdmissao = funcionario.AdmissaoData,
                FuncionarioCpf = funcionario.CpfNumero,
                DivisaoRh = funcionario.DivisaoRH,
                PeriodoAquisitivoInicio = ferias.PeriodoAquisitivoInicio,
                PeriodoAquisitivoFim = ferias.PeriodoAquisitivoFim,
                DiasDescanso = ferias.FeriasDiasDescontadasFaltasTotal
            };

            // Only non-Normal vacation types with a positive DiasAbonoDobroTotal use that total. A
            // Normal vacation with 10 doubled days still takes AbonoDiasDescontadosFaltasTotal.
            if (ferias.TipoFerias != TipoFerias.Normal && ferias.DiasAbonoDobroTotal > 0)
                feriasPosicaoViewModel.DiasAbono = ferias.DiasAbonoDobroTotal;
            else
                feriasPosicaoViewModel.DiasAbono = ferias.AbonoDiasDescontadosFaltasTotal;

            // Avos is taken from the handler's AvosCalculado right after this call, so keep the
            // two lines adjacent and in this order.
            feriasPosicaoViewModel.DiasDireito = _diasDireitoAppServiceHandler.CalcularDiasDireito(diretorioGps, diretorioTemplate, feriasPosicaoViewModel.EmpresaCodigo, feriasPosicaoViewModel.FuncionarioCodigo, feriasPosicaoViewModel.PeriodoAquisitivoInicio, feriasPosicaoViewModel.PeriodoAquisitivoFim, true);

            feriasPosicaoViewModel.Avos = _diasDireitoAppServiceHandler.AvosCalculado;
            // The sum is capped at 30: 20 days of rest plus 15 of abono gives 35, which is stored
            // as 30.
            feriasPosicaoViewModel.DiasQuitado = (feriasPosicaoViewModel.DiasDescanso + feriasPosicaoViewModel.DiasAbono);

            if (feriasPosicaoViewModel.DiasQuitado > DIASDIREITOPERIODOCOMPLETO)
                feriasPosicaoViewModel.DiasQuitado = DIASDIREITOPERIODOCOMPLETO;

            feriasPosicaoViewModel.Saldo = ferias.SaldoDias;

            // Leave data covers the original period, and DataRetornoAfastamento, DiasAfastados and
            // PerdeuPeriodo all come from this one call.
            var afastamento = _afastamentoAppServiceHandler.RetornarFeriasAfastamento(diretorioGps, diretorioTemplate, ferias.EmpresaCodigo, ferias.FuncionarioCodigo, feriasPosicaoViewModel.PeriodoAquisitivoInicio, feriasPosicaoViewModel.PeriodoAquisitivoFim);
            feriasPosicaoViewModel.DataRetornoAfastamento = afastamento.DataRetornoAfastamento;
            feriasPosicaoViewModel.DiasAfastados = afastamento.DiasAfastados;
            feriasPosicaoViewModel.PerdeuPeriodo = afastamento.PerdeuPeriodo;

            // The absence total is converted to double. The admission date and monthly base hours
            // are passed so the handler can compute the total over the period.
            feriasPosicaoViewModel.Faltas = Convert.ToDouble(_faltasAppServiceHandler.CalcularTotal(diretorioGps, diretorioTemplate, usuarioGap, feriasPosicaoViewModel.EmpresaCodigo, feriasPosicaoViewModel.FuncionarioCodigo, feriasPosicaoViewModel.PeriodoAquisitivoInicio, feriasPosicaoViewModel.PeriodoAquisitivoFim, funcionario.AdmissaoData, funcionario.HorasBaseMes));

            // DiasPerdido depends on Avos, DiasAfastados, Faltas and DiasDireito, so it must
            // follow every step that sets them.
            feriasPosicaoViewModel.DiasPerdido = _diasPerdidosAppServiceHandler.RetornarDiasPerdidos(feriasPosicaoViewModel.Avos, feriasPosicaoViewModel.DiasAfastados, feriasPosicaoViewModel.Faltas, feriasPosicaoViewModel.DiasDireito);

            // This value, computed from DiasDireito, DiasPerdido, DiasDescanso and DiasAbono,
            // replaces the ferias.SaldoDias copy set earlier. It is the balance that Situacao and,
            // later, the grant date use.
            feriasPosicaoViewModel.Saldo = _saldoAppServiceHandler.RetornarSaldo(feriasPosicaoViewModel.DiasDireito, feriasPosicaoViewModel.DiasPerdido, feriasPosicaoViewModel.DiasDescanso, feriasPosicaoViewModel.DiasAbono);
            feriasPosicaoViewModel.Situacao = _situacaoAppServiceHandler.RetornarSituacao(feriasPosicaoViewModel.PeriodoAquisitivoInicio, feriasPosicaoViewModel.PeriodoAquisitivoFim, feriasPosicaoViewModel.Saldo, feriasPosicaoViewModel.DiasPerdido, feriasPosicaoViewModel.PerdeuPeriodo);

            return feriasPosicaoViewModel;
        }

        /// <summary>
        /// The suspension lookup is skipped only for FeriasColetivas with DiasDireito below 30.
        /// Collective vacations with 20 days keep the given dates, while any other type, or
        /// collective vacations with 30 days, are checked and moved to NovoInicioPeriodoAquisitivo
        /// and NovoFimPeriodoAquisitivo when PossuiSuspensaoNoPeriodoAquisitivo is set.
        /// </summary>
        private PeriodoAquisitivoViewModel GetPeriodoComSuspensao(string diretorioGps, string diretorioTemplate, DateTime inicio, DateTime fim, string empresaCodigo, string funcionarioCodigo, TipoFerias feriasTipo, double diasDireito)
        {
            if (feriasTipo != TipoFerias.FeriasColetivas ||
                diasDireito >= DIASDIREITOPERIODOCOMPLETO)
            {

                var suspensao = _periodoComSuspensaoAppServiceHandler.RetornarPeriodoComSuspensao(diretorioGps, diretorioTemplate, empresaCodigo, funcionarioCodigo, inicio, fim);

                if (suspensao.PossuiSuspensaoNoPeriodoAquisitivo)
                {
                    return new PeriodoAquisitivoViewModel
                    {
                        Inicio = suspensao.NovoInicioPeriodoAquisitivo,
                        Fim = suspensao.NovoFimPeriodoAquisitivo
                    };
                }
            }

            // Reached when the lookup is skipped or finds no suspension, so the input dates come
            // back unchanged.
            return new PeriodoAquisitivoViewModel()
            {
                Inicio = inicio,
                Fim = fim
            };
        }
    }
}
