/*
 * Computes vacation avos, counted as month-long slices of 15 or more days, for an acquisition
 * period, and works out how suspension rows shift that period. TotalizarAvosSuspensao chooses
 * between plain monthly counting and a suspension-aware count.
 * RetornarNovoPeriodoAquisitivoSuspensao returns a DataFeriasAquisicaoViewModel whose bounds are
 * moved past the suspensions. Both methods slice the period into months starting from its first
 * day and read suspension bounds from yyyyMMdd strings through ConverterFormatoData. The class
 * keeps no state between calls.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using Belvevik.Folha.MedidasProvisorias.Domain.Extensions;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Resources
{
    public class ResourcesCalculos : IResourcesCalculos
    {
        public int TotalizarAvosSuspensao(ParametrosViewModel parametros, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao)
        {
            if (parametros is null)
            {
                return 0;
            }
            // With any suspension row present, the with-vacation flag decides whether the period
            // end is pushed out past the suspension.
            if (periodoTemSuspensao.Any())
            {
                return ContarTotalAvosComSuspensao(parametros.PeriodoAquisitivoInicio, parametros.PeriodoAquisitivoFinal, periodoTemSuspensao.ToList(), parametros.PeriodoAquisitivoComFerias);
            }
            else
            {
                return ContarTotalAvos(parametros.PeriodoAquisitivoInicio, parametros.PeriodoAquisitivoFinal);
            }
        }

        public DataFeriasAquisicaoViewModel RetornarNovoPeriodoAquisitivoSuspensao(ParametrosViewModel parametros, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao)
        {
            if (parametros is null)
            {
                return null;
            }
            // With no suspension rows, the result keeps the original bounds and has
            // PeriodoSuspensao set to false.
            if (periodoTemSuspensao is null)
            {
                return new DataFeriasAquisicaoViewModel(parametros.PeriodoAquisitivoInicio, parametros.PeriodoAquisitivoFinal, DateTime.MinValue, DateTime.MinValue, false);
            }
            if (!periodoTemSuspensao.Any())
            {
                return new DataFeriasAquisicaoViewModel(parametros.PeriodoAquisitivoInicio, parametros.PeriodoAquisitivoFinal, DateTime.MinValue, DateTime.MinValue, false);
            }
            return RetornarDataFimSuspensao(parametros.PeriodoAquisitivoInicio, parametros.PeriodoAquisitivoFinal, periodoTemSuspensao);
        }

        private DataFeriasAquisicaoViewModel RetornarDataFimSuspensao(DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFinal, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao)
        {
            // Counts down the avos still to place inside the period; it is reset to 12 for each
            // row unless an earlier row already hit a suspension.
            int avosComLicenca = 12;

            var dados = new DataFeriasAquisicaoViewModel(periodoAquisitivoInicio, periodoAquisitivoFinal, DateTime.MinValue, DateTime.MinValue, false);
            // OrderBy compares the yyyyMMdd strings, so rows come out in date order. Rows with an
            // empty start or end are skipped below.
            var suspensao = (periodoTemSuspensao?.OrderBy(x => x.OcorrenciaInicio))?.ToList() ?? new List<GpsFunc04ViewModel>();
            foreach (var suspensaoDatas in suspensao)
            {
                if (!string.IsNullOrEmpty(suspensaoDatas.OcorrenciaInicio) && !string.IsNullOrEmpty(suspensaoDatas.OcorrenciaFim))
                {
                    dados.SuspensaoInicio = suspensaoDatas.OcorrenciaInicio.ConverterFormatoData();
                    dados.SuspensaoFim = suspensaoDatas.OcorrenciaFim.ConverterFormatoData();
                    avosComLicenca = dados.PeriodoSuspensao ? avosComLicenca : 12;

                    var inicio = dados.NovaDataInicio;
                    // The number of month slices to try: for 2020-01-01 to 2020-12-31, 365 / 30
                    // truncates to 12, plus 1 gives 13.
                    var quantidadeMeses = (int)(dados.DataFimAquisicao.Subtract(inicio).TotalDays / 30) + 1;

                    var listAvos = Enumerable.Range(0, quantidadeMeses)
                        .Select(mes =>
                        {
                            var dataInicio = inicio.AddMonths(mes);
                            var dataFim = inicio.AddMonths(mes + 1).AddDays(-1);
                            return new { dataInicio, dataFim };
                        });

                    foreach (var listItem in listAvos)
                    {
                        if (avosComLicenca == 0)
                        {
                            break;
                        }
                        // A slice that lies fully inside the period and clear of the suspension
                        // uses up one avo.
                        if (dados.PodeTirarFerias(listItem.dataInicio, listItem.dataFim))
                        {
                            avosComLicenca--;
                            continue;
                        }

                        // The first slice that fails the test ends this row's scan, because every
                        // path below ends in a break.
                        dados.PeriodoSuspensao = true;
                        if (avosComLicenca == 12)
                        {
                            // True when the suspension starts on or before the slice start; the
                            // period start then moves to the day after the suspension.
                            if (dados.SuspensaoInicio.AddDays(-1).Subtract(listItem.dataInicio).Days + 1 < 1)
                            {
                                dados.AlterarDataInicioAquisicaoComSuspensao();
                            }
                        }

                        // On the last avo, a partial slice of 15 or more days before the
                        // suspension closes the period on the day before the suspension starts.
                        if (avosComLicenca == 1 && dados.AvoCompletado(listItem.dataInicio, dados.SuspensaoInicio.AddDays(-1)))
                        {
                            dados.AlterarDataFimUltimoAvoComMaisDeQuinzeDias();
                            break;
                        }
                        // On the last avo, when a full avo does not fit before the suspension, the
                        // end becomes one month after the suspension and counting restarts after
                        // it.
                        if (avosComLicenca == 1 && !dados.AvoCompletado(listItem.dataFim, dados.SuspensaoInicio.AddDays(-1)))
                        {
                            dados.AlterarDataFimAquisicaoComSuspensao();
                            dados.AlterarDataInicioControle();
                            break;
                        }

                        // Example: for 2020-01-01 to 2020-12-31 with a suspension from 2020-04-10
                        // to 2020-05-09, January to March leave 9 avos. April 1 to 9 is only 9
                        // days, so no avo is taken, and the period resumes on 2020-05-10 and ends
                        // on 2021-02-09.
                        if (dados.AvoCompletado(listItem.dataInicio, dados.SuspensaoInicio.AddDays(-1)))
                        {
                            avosComLicenca--;
                        }

                        dados.AlterarDataInicioControle();
                        dados.AlterarDataFimAquisicaoComAvos(avosComLicenca);
                        break;
                    }
                }
            }
            return dados;
        }

        /// <summary>
        /// Plain count. The loop runs RangeData + 1 times, and the last slice is clamped to fim.
        /// Example: for 2020-01-01 to 2020-12-31, RangeData is 12, so there are 13 passes. January
        /// to December count 12, and the 13th slice, clamped to 2020-12-31, has a negative length
        /// and is not counted.
        /// </summary>
        private int ContarTotalAvos(DateTime inicio, DateTime fim)
        {
            int total = 0;
            int diferencaData = RangeData(inicio, fim, 12);
            var mesInicio = inicio;
            var mesFim = inicio.AddMonths(1).AddDays(-1);
            for (int i = 0; i <= diferencaData; i++)
            {
                if (DateTime.Compare(mesFim, fim) > 0)
                {
                    mesFim = fim;
                }
                if (mesFim.Subtract(mesInicio).Days + 1 >= 15)
                {
                    total++;
                }
                mesInicio = mesInicio.AddMonths(1);
                mesFim = mesInicio.AddMonths(1).AddDays(-1);
            }
            return total;
        }

        private int ContarTotalAvosComSuspensao(DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFinal, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao, bool geraNovoPeriodoFim)
        {
            int totalAvos = 0;
            var fim = periodoAquisitivoFinal;

            int diferencaData = RangeData(periodoAquisitivoInicio, fim, 12);
            var mesInicio = periodoAquisitivoInicio;
            var mesFim = periodoAquisitivoInicio.AddMonths(1).AddDays(-1);

            for (int i = 0; i <= diferencaData; i++)
            {
                // No more than 12 avos are ever returned.
                if (totalAvos == 12)
                {
                    break;
                }

                if (DateTime.Compare(mesFim, fim) > 0)
                {
                    mesFim = fim;
                }

                // Matches rows that overlap the current slice, with inclusive ends, in the order
                // given. A row with an empty end parses to DateTime.MinValue and so never matches.
                var suspensaoList = (periodoTemSuspensao?.Where(s => mesFim >= s.OcorrenciaInicio.ConverterFormatoData()
                                                        && mesInicio <= s.OcorrenciaFim.ConverterFormatoData()))?.ToList() ?? new List<GpsFunc04ViewModel>();

                if (!suspensaoList.Any())
                {
                    if (mesFim.Subtract(mesInicio).Days + 1 >= 15)
                    {
                        totalAvos++;
                    }

                    mesInicio = mesInicio.AddMonths(1);
                    mesFim = mesInicio.AddMonths(1).AddDays(-1);
                    continue;
                }

                var primeiraSuspensao = suspensaoList?.FirstOrDefault() ?? new GpsFunc04ViewModel();
                // A matched row with an empty start counts the whole slice as an avo and moves to
                // the next month.
                if (string.IsNullOrEmpty(primeiraSuspensao.OcorrenciaInicio) || string.IsNullOrEmpty(primeiraSuspensao.OcorrenciaFim))
                {
                    mesInicio = mesInicio.AddMonths(1);
                    mesFim = mesInicio.AddMonths(1).AddDays(-1);
                    totalAvos++;
                    continue;
                }

                // Example: for 2020-01-01 to 2020-12-31 with a suspension from 2020-04-10 to
                // 2020-05-09, January to March count 3. April 1 to 9 is too short to count. fim
                // becomes 2020-05-09 plus 9 months, which is 2021-02-09, and slicing restarts on
                // 2020-05-10 until the cap of 12 is reached.
                if (geraNovoPeriodoFim)
                {
                    var inicioSuspensao = primeiraSuspensao.OcorrenciaInicio.ConverterFormatoData();
                    inicioSuspensao = inicioSuspensao.AddDays(-1);
                    if (inicioSuspensao.Subtract(mesInicio).Days + 1 >= 15)
                    {
                        totalAvos++;
                    }

                    var quantidadeDiferencaAvos = 12 - totalAvos;
                    fim = primeiraSuspensao.OcorrenciaFim.ConverterFormatoData().AddMonths(quantidadeDiferencaAvos);

                    mesInicio = primeiraSuspensao.OcorrenciaFim.ConverterFormatoData().AddDays(1);
                    mesFim = mesInicio.AddMonths(1).AddDays(-1);
                    // Resets the pass counter together with diferencaData, so the extended fim
                    // gets enough passes. After continue, i becomes 1.
                    i = 0;
                    diferencaData = RangeData(periodoAquisitivoInicio, fim, 12);
                    continue;
                }

                // Without extension, the slice is cut at the day before the suspension and the
                // pass count stays fixed. The same example then gives 11, because the last pass
                // starts 2021-01-10 past fim.
                mesFim = primeiraSuspensao.OcorrenciaInicio.ConverterFormatoData().AddDays(-1);
                if (mesFim.Subtract(mesInicio).Days + 1 >= 15)
                {
                    totalAvos++;
                }

                mesInicio = primeiraSuspensao.OcorrenciaFim.ConverterFormatoData().AddDays(1);
                mesFim = mesInicio.AddMonths(1).AddDays(-1);
            }
            return totalAvos;
        }


        /// <summary>
        /// Counts the calendar months touched by the two dates, inclusively; January to December
        /// 2020 gives 0 * 12 + 11 + 1 = 12.
        /// </summary>
        private int RangeData(DateTime dataInicio, DateTime dataFim, int totalMeses)
        {
            return (dataFim.Year - dataInicio.Year) * totalMeses + ((dataFim.Month - dataInicio.Month) + 1);
        }
    }
}
