/*
 * Lazily lists the vacation positions of an employee up to a reference date. It first yields the
 * pending vacation record from the vacation handler when that record is flagged to be added. It
 * then walks acquisition periods forward from the current window until the window start reaches
 * the reference date, yielding each position flagged to be added. The window lives in the
 * PeriodoInicio and PeriodoFim properties, which are updated as enumeration advances. Because the
 * method is an iterator, nothing runs, including the parameter check, until the caller starts
 * enumerating.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoProporcionalAppServiceHandler : IPeriodoProporcionalAppServiceHandler
    {
        public PeriodoProporcionalAppServiceHandler(IPeriodoInicioAppServiceHandler periodoAquisitivoInicioAppServiceHandler,
                                                    IPeriodoFeriasAppServiceHandler periodoFeriasVencidoAppServiceHandler,
                                                    IPeriodoAquisitivoSemFeriasAppServiceHandler periodoAquisitivoSemFeriasAppServiceHandler)
        {
            _periodoAquisitivoInicioAppServiceHandler = periodoAquisitivoInicioAppServiceHandler;
            _periodoFeriasVencidoAppServiceHandler = periodoFeriasVencidoAppServiceHandler;
            _periodoAquisitivoSemFeriasAppServiceHandler = periodoAquisitivoSemFeriasAppServiceHandler;
        }

        /// <summary>
        /// Current window of the walk. Its values depend on how far the last enumeration got, and
        /// after a full pass it holds the first window starting on or after the reference date.
        /// </summary>
        public DateTime PeriodoInicio { get; private set; }
        public DateTime PeriodoFim { get; private set; }

        public IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoProporcional(string diretorioGps,
                                                                                string diretorioTamplate,
                                                                                string usuarioGap,
                                                                                DateTime periodoAquisitivoInicio,
                                                                                DateTime periodoAquisitivoFim,
                                                                                EmpresaViewModel empresa,
                                                                                FeriasPosicaoFuncionarioViewModel funcionario,
                                                                                FeriasPosicaoParameter parameter)
        {
            // This exception surfaces on the first MoveNext and not at the call, and its parameter
            // name is empty.
            if (parameter == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            PeriodoInicio = periodoAquisitivoInicio;
            PeriodoFim = periodoAquisitivoFim;

            // Must run before the loop, because a vacation already found moves the window past it,
            // and the loop then starts from there.
            var feriaAnterior = RetornarPeriodoFerias(diretorioGps, diretorioTamplate, usuarioGap, empresa,
                                                       funcionario, parameter);

            if (feriaAnterior.AdicionarFerias)
            {
                yield return feriaAnterior;
            }

            // A MinValue start means there is no window to walk, so only the vacation record above
            // can be produced.
            if (PeriodoInicio == DateTime.MinValue)
            {
                yield break;
            }

            // Each pass moves PeriodoInicio forward by one year, or to the date given by the
            // leave-return rule, and then past the returned period's end when needed. The loop
            // ends once the start reaches the reference date.
            while (PeriodoInicio < parameter.DataReferencia)
            {
                var feriasPosicao = _periodoAquisitivoSemFeriasAppServiceHandler.RetornarPeriodoAquisitivoSemFerias(
                                                                    diretorioGps,
                                                                   diretorioTamplate,
                                                                   usuarioGap,
                                                                   PeriodoInicio,
                                                                   PeriodoFim,
                                                                   empresa,
                                                                   funcionario,
                                                                   parameter
                                                                 );

                if (feriasPosicao.AdicionarFerias)
                {
                    yield return feriasPosicao;
                }

                // A period lost to leave restarts the count from the leave return date, using the
                // start rule, and not from one year later.
                if (feriasPosicao.PerdeuPeriodo)
                {
                    PeriodoInicio = _periodoAquisitivoInicioAppServiceHandler.RetornarPeriodoInicioComAfastamento(feriasPosicao.DataRetornoAfastamento,
                                                                                                                   PeriodoInicio);
                }
                else
                {
                    PeriodoInicio = PeriodoInicio.AddYears(1);
                }

                // Stops windows from overlapping when the returned period ended later than
                // planned. For example, a start of 01/01/2018 advanced to 01/01/2019 and a
                // returned end of 30/06/2019 give a new start of 01/07/2019.
                if (feriasPosicao.PeriodoAquisitivoFim > PeriodoInicio)
                {
                    PeriodoInicio = feriasPosicao.PeriodoAquisitivoFim.AddDays(1);
                }

                // A window always spans one year minus one day, so a start of 01/07/2019 ends on
                // 30/06/2020.
                PeriodoFim = PeriodoInicio.AddYears(1).AddDays(-1);
            }
        }

        /// <summary>
        /// Fetches the pending vacation record and, when it counts, advances the window past it.
        /// This changes PeriodoInicio and PeriodoFim as a side effect.
        /// </summary>
        private FeriasPosicaoViewModel RetornarPeriodoFerias(string diretorioGps,
                                                             string diretorioTamplate,
                                                             string usuarioGap,
                                                             EmpresaViewModel empresa,
                                                             FeriasPosicaoFuncionarioViewModel funcionario,
                                                             FeriasPosicaoParameter parameter)
        {
            var feriasPosicao =
                _periodoFeriasVencidoAppServiceHandler.RetornarFeriasAVencer(diretorioGps,
                                                                       diretorioTamplate,
                                                                       usuarioGap,
                                                                       empresa,
                                                                       funcionario,
                                                                       parameter.ConcessaoLimite,
                                                                       parameter.DataReferencia
                                                                     );

            // An empty employee code means the handler found nothing, so both flags are cleared
            // and the window stays as it was.
            if (string.IsNullOrEmpty(feriasPosicao.FuncionarioCodigo))
            {
                feriasPosicao.AdicionarFerias = false;
                feriasPosicao.PossuiFerias = false;

                return feriasPosicao;
            }

            // A record whose acquisition start precedes the current window belongs to an earlier
            // period, so it is neither added nor allowed to move the window.
            feriasPosicao.AdicionarFerias = feriasPosicao.AdicionarFerias && feriasPosicao.PeriodoAquisitivoInicio >= PeriodoInicio;
            feriasPosicao.PossuiFerias = feriasPosicao.PossuiFerias && feriasPosicao.PeriodoAquisitivoInicio >= PeriodoInicio;

            if (feriasPosicao.PossuiFerias)
            {
                var inicioPeriodoAux =
                    _periodoAquisitivoInicioAppServiceHandler.RetornarPeriodoInicioAposFerias(feriasPosicao);

                // A MinValue start from the rule falls back to one year after the current start.
                PeriodoInicio = inicioPeriodoAux == DateTime.MinValue
                    ? PeriodoInicio.AddYears(1)
                    : inicioPeriodoAux;

                PeriodoFim = PeriodoInicio.AddYears(1).AddDays(-1);
            }

            return feriasPosicao;
        }

        private readonly IPeriodoFeriasAppServiceHandler _periodoFeriasVencidoAppServiceHandler;
        private readonly IPeriodoAquisitivoSemFeriasAppServiceHandler _periodoAquisitivoSemFeriasAppServiceHandler;
        private readonly IPeriodoInicioAppServiceHandler _periodoAquisitivoInicioAppServiceHandler;
    }
}
