/*
 * Lists an employee's acquisition periods as vacation-position rows, starting from admission. It
 * first asks for the latest vacation record, yields it when flagged, and moves the start past it.
 * It then steps period by period while each period ends on or before the reference date, yielding
 * rows built by the no-vacation handler. PeriodoInicio and PeriodoFim hold the current window on
 * the instance and are moved by both the iterator and GetPeriodoFerias.
 */
using System;
using System.Collections.Generic;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoCompletoAppServiceHandler : IPeriodoCompletoAppServiceHandler
    {
        private readonly IPeriodoInicioAppServiceHandler _periodoAquisitivoInicioAppServiceHandler;
        private readonly IPeriodoFeriasAppServiceHandler _periodoFeriasVencidoAppServiceHandler;
        private readonly IPeriodoAquisitivoSemFeriasAppServiceHandler _periodoAquisitivoSemFeriasAppServiceHandler;
        public DateTime PeriodoInicio { get; set; }
        public DateTime PeriodoFim { get; set; }

        public PeriodoCompletoAppServiceHandler(
            IPeriodoInicioAppServiceHandler periodoAquisitivoInicioAppServiceHandler,
            IPeriodoFeriasAppServiceHandler periodoFeriasVencidoAppServiceHandler,
            IPeriodoAquisitivoSemFeriasAppServiceHandler periodoAquisitivoSemFeriasAppServiceHandler)
        {
            _periodoAquisitivoInicioAppServiceHandler = periodoAquisitivoInicioAppServiceHandler;
            _periodoFeriasVencidoAppServiceHandler = periodoFeriasVencidoAppServiceHandler;
            _periodoAquisitivoSemFeriasAppServiceHandler = periodoAquisitivoSemFeriasAppServiceHandler;
        }

        /// <summary>
        /// Because this is an iterator, the null checks run only when enumeration begins, not when
        /// the method is called. empresa is not checked here, but the per-period handler checks it.
        /// </summary>
        public IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoCompleto(
            string diretorioGps,
            string diretorioTamplate,
            string usuarioGap,
            EmpresaViewModel empresa, 
            FeriasPosicaoFuncionarioViewModel funcionario, 
            FeriasPosicaoParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de funcionarios não foi preenchido.");
            }
            
            // The first window runs from admission for one year less a day: 2020-05-15 gives
            // 2020-05-15 to 2021-05-14.
            PeriodoInicio = funcionario.AdmissaoData;
            PeriodoFim = PeriodoInicio.AddYears(1).AddDays(-1);

            var periodoFerias = GetPeriodoFerias(diretorioGps, diretorioTamplate, usuarioGap, empresa, funcionario, parameter);

            if (periodoFerias.AdicionarFerias)
            {
                yield return periodoFerias;
            }

            // A start still at DateTime.MinValue produces no periods, as happens with an unset
            // admission date that no vacation record moved.
            if (PeriodoInicio != DateTime.MinValue)
            {
                while (PeriodoFim <= parameter.DataReferencia)
                {
                    var feriasPosicao = _periodoAquisitivoSemFeriasAppServiceHandler.RetornarPeriodoAquisitivoSemFerias(diretorioGps, diretorioTamplate, usuarioGap, PeriodoInicio, PeriodoFim, empresa, funcionario, parameter);

                    // A period that is still running ends the sequence and is not yielded.
                    if (feriasPosicao.Situacao == Extensions.Enums.SituacaoFerias.AVencer)
                        yield break;

                    yield return feriasPosicao;

                    // The next start is normally one year later. For a period lost to leave it is
                    // the day after the return date, or one year later when no return date is
                    // known.
                    if (feriasPosicao.PerdeuPeriodo)
                    {
                        PeriodoInicio =
                            _periodoAquisitivoInicioAppServiceHandler.RetornarPeriodoInicioComAfastamento(
                                feriasPosicao.DataRetornoAfastamento, PeriodoInicio);
                    }
                    else
                    {
                        PeriodoInicio = PeriodoInicio.AddYears(1);
                    }

                    // If the row's end lies beyond the new start, as when a suspension pushed the
                    // end out, the next period starts the day after that end: end 2021-08-14
                    // against start 2021-05-15 gives 2021-08-15.
                    if (feriasPosicao.PeriodoAquisitivoFim > PeriodoInicio)
                    {
                        PeriodoInicio = feriasPosicao.PeriodoAquisitivoFim.AddDays(1);
                    }

                    PeriodoFim = PeriodoInicio.AddYears(1).AddDays(-1);

                }
            }
        }

        /// <summary>
        /// When a vacation record exists, the window moves to after it; if no start comes back, the
        /// start falls back to one year after the current one. The record is returned either way so
        /// the caller can decide by AdicionarFerias.
        /// </summary>
        private FeriasPosicaoViewModel GetPeriodoFerias(string diretorioGps, string diretorioTamplate, string usuarioGap, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter)
        {
            var feriasPosicao = _periodoFeriasVencidoAppServiceHandler.RetornarFeriasVencida(diretorioGps, diretorioTamplate, usuarioGap, empresa, funcionario, parameter.ConcessaoLimite, parameter.DataReferencia);

            if (feriasPosicao.PossuiFerias)
            {
                var periodoInicio = _periodoAquisitivoInicioAppServiceHandler.RetornarPeriodoInicioAposFerias(feriasPosicao);

                PeriodoInicio = periodoInicio != DateTime.MinValue ? periodoInicio : PeriodoInicio.AddYears(1);

                PeriodoFim = PeriodoInicio.AddYears(1).AddDays(-1);
            }

            return feriasPosicao;
        }
    }
}
