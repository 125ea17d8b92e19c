/*
 * Wraps the provisional-measure suspension service for vacation periods, converting each DateTime
 * into the compact year-month-day text the service expects. PossuiSuspensao only asks whether a
 * suspension exists between the two dates. RetornarPeriodoComSuspensao also returns the shifted
 * acquisition start and end. A missing or negative answer becomes a model flagged with no
 * suspension. Shifted dates equal to DateTime.MinValue fall back to the dates passed in, so a
 * positive result always carries usable bounds.
 */
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;
using System.Globalization;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class PeriodoComSuspensaoAppServiceHandler : IPeriodoComSuspensaoAppServiceHandler
    {
        private readonly IInformacaoMedidaProvisoria936AppService _iInformacaoMedidaProvisoria936AppService;

        public PeriodoComSuspensaoAppServiceHandler(IInformacaoMedidaProvisoria936AppService iInformacaoMedidaProvisoria936AppService)
        {
            _iInformacaoMedidaProvisoria936AppService = iInformacaoMedidaProvisoria936AppService;
        }

        public bool PossuiSuspensao(string diretorioGps,
                                     string diretorioTemplate,
                                     string empresaCodigo,
                                     string funcionarioCodigo,
                                     DateTime inicio,
                                     DateTime fim)
        {
            // Builds year, two-digit month and two-digit day with no separators, so 1 April 2020
            // becomes "20200401". The year is not padded, so the text has eight characters only
            // for four-digit years.
            string inicioString = $"{inicio.Year}{inicio.Month.ToString("D2", CultureInfo.CurrentCulture)}{inicio.Day.ToString("D2", CultureInfo.CurrentCulture)}";
            string fimString = $"{fim.Year}{fim.Month.ToString("D2", CultureInfo.CurrentCulture)}{fim.Day.ToString("D2", CultureInfo.CurrentCulture)}";

            return _iInformacaoMedidaProvisoria936AppService.PossuiSuspensao(diretorioGps,
                                                                             diretorioTemplate,
                                                                             empresaCodigo,
                                                                             funcionarioCodigo,
                                                                             inicioString,
                                                                             fimString);
        }

        public SuspensaoViewModel RetornarPeriodoComSuspensao(string diretorioGps,
                                                                      string diretorioTemplate,
                                                                      string empresaCodigo,
                                                                      string funcionarioCodigo,
                                                                      DateTime inicio,
                                                                      DateTime fim)
        {
            // Uses the same format as PossuiSuspensao, so both calls send the service identical
            // date text for the same dates.
            string inicioString = $"{inicio.Year}{inicio.Month.ToString("D2", CultureInfo.CurrentCulture)}{inicio.Day.ToString("D2", CultureInfo.CurrentCulture)}";
            string fimString = $"{fim.Year}{fim.Month.ToString("D2", CultureInfo.CurrentCulture)}{fim.Day.ToString("D2", CultureInfo.CurrentCulture)}";

            var resultado = _iInformacaoMedidaProvisoria936AppService.RetornarFuncionarioSuspenso(diretorioGps,
                                                                                   diretorioTemplate,
                                                                                   empresaCodigo,
                                                                                   funcionarioCodigo,
                                                                                   inicioString,
                                                                                   fimString);

            // A null result is treated the same as an explicit "no suspension", so callers never
            // receive null.
            if (resultado == null)
            {
                return new SuspensaoViewModel
                {
                    PossuiSuspensaoNoPeriodoAquisitivo = false
                };
            }

            if (!resultado.PossuiSuspensaoNoPeriodoAquisitivo)
            {
                return new SuspensaoViewModel
                {
                    PossuiSuspensaoNoPeriodoAquisitivo = false
                };
            }

            // Each shifted bound falls back on its own. A result with only a new end keeps the
            // original start, and a result with only a new start keeps the original end.
            return new SuspensaoViewModel
            {
                PossuiSuspensaoNoPeriodoAquisitivo = true,
                NovoInicioPeriodoAquisitivo = resultado.NovoInicioPeriodoAquisitivo != DateTime.MinValue ?
                                                resultado.NovoInicioPeriodoAquisitivo : inicio,
                NovoFimPeriodoAquisitivo = resultado.NovoFimPeriodoAquisitivo != DateTime.MinValue ?
                                                resultado.NovoFimPeriodoAquisitivo : fim
            };
        }
    }
}
