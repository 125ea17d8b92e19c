/*
 * Asks the leave service for vacation-loss data over one acquisition period and turns its answer
 * into a view model with the days on leave, the last return date and the loss flag. A missing
 * answer, and a loss with fewer than 181 days on leave, both produce a default view model. A
 * return date equal to DateTime.MinValue is treated as absent and left null.
 */
using Belvevik.Folha.Afastamento.Application.Interfaces;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class AfastamentoAppServiceHandler : IAfastamentoAppServiceHandler
    {
        private readonly IAfastamentoAppService _iAfastamentoAppService;

        public AfastamentoAppServiceHandler(IAfastamentoAppService iAfastamentoAppService)
        {
            _iAfastamentoAppService = iAfastamentoAppService;
        }

        public FeriasPosicaoAfastamentoViewModel RetornarFeriasAfastamento(string diretorioGps,
                                                                             string diretorioTemplate,
                                                                             string empresaCodigo,
                                                                             string funcionarioCodigo,
                                                                             DateTime periodoInicio,
                                                                             DateTime periodoFim)
        {
            // The GPS directory travels as Proemp and the template directory as BelvevikWin, which
            // is the naming the leave service uses for these two paths.
            var filter = new PerdaFeriasParam
            {
                EmpresaCodigo = empresaCodigo,
                FuncionarioCodigo = funcionarioCodigo,
                PeriodoInicial = periodoInicio,
                PeriodoFinal = periodoFim,
                Proemp = diretorioGps,
                BelvevikWin = diretorioTemplate
            };

            DateTime? dataRetorno = null;

            // Only the second element of the returned tuple is used, and the first is discarded.
            var (_, afastamentos) = _iAfastamentoAppService.PerdaFerias(filter);

            if (afastamentos == null)
            {
                return new FeriasPosicaoAfastamentoViewModel();
            }

            // A loss reported together with 180 or fewer days of leave is returned as a default
            // model, so this case does not report the loss or the day count to the caller.
            if (afastamentos.PerdeuPeriodoFerias && afastamentos.TotalDiasAfastamendoPeriodo < 181)
            {
                return new FeriasPosicaoAfastamentoViewModel();
            }

            // DataRetornoUltimoAfastamento uses MinValue to mean no return date. Leaving
            // dataRetorno null in that case lets consumers test for it with HasValue.
            if (afastamentos.DataRetornoUltimoAfastamento != DateTime.MinValue)
            {
                dataRetorno = afastamentos.DataRetornoUltimoAfastamento;
            }

            return new FeriasPosicaoAfastamentoViewModel
            {
                DiasAfastados = afastamentos.TotalDiasAfastamendoPeriodo,
                DataRetornoAfastamento = dataRetorno,
                PerdeuPeriodo = afastamentos.PerdeuPeriodoFerias
            };
        }
    }
}
