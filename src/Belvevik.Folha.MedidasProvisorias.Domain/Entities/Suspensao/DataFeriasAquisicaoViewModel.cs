/*
 * Tracks one acquisition period and the suspension currently being applied to it, and provides the
 * date moves used by the suspension calculation. ResourcesCalculos creates it with the original
 * bounds and sets SuspensaoInicio and SuspensaoFim from each suspension row. It then uses
 * PodeTirarFerias and AvoCompletado to classify monthly slices, and calls the Alterar methods to
 * shift the bounds.
 */
using System;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao
{
    public class DataFeriasAquisicaoViewModel
    {
        public DataFeriasAquisicaoViewModel(DateTime dataInicioAquisicao, DateTime dataFimAquisicao, DateTime suspensaoInicio, DateTime suspensaoFim, bool periodoSuspensao)
        {
            DataInicioAquisicao = dataInicioAquisicao;
            DataFimAquisicao = dataFimAquisicao;
            SuspensaoInicio = suspensaoInicio;
            SuspensaoFim = suspensaoFim;
            PeriodoSuspensao = periodoSuspensao;
            // NovaDataInicio starts equal to the period start. AlterarDataInicioControle later
            // moves it past a suspension, and AlterarDataFimAquisicaoComAvos counts months from
            // it.
            NovaDataInicio = dataInicioAquisicao;
        }

        public DateTime DataInicioAquisicao { get; set; }
        public DateTime DataFimAquisicao { get; set; }
        public bool PeriodoSuspensao { get; set; }
        public DateTime SuspensaoInicio { get; set; }
        public DateTime SuspensaoFim { get; set; }
        public DateTime NovaDataInicio { get; set; }

        public bool PodeTirarFerias(DateTime periodoInicio, DateTime periodoFim)
        {
            // Both period bounds are inclusive. A slice ending exactly on DataFimAquisicao
            // qualifies, but a slice sharing even one day with the suspension does not.
            return periodoInicio >= DataInicioAquisicao && periodoFim <= DataFimAquisicao
                && !EstaEmSuspensaoContrato(periodoInicio, periodoFim);
        }

        public bool AvoCompletado(DateTime periodoInicio, DateTime periodoFim)
        {
            // Counts days inclusively. For example, the 1st to the 15th gives 14 + 1 = 15, which
            // completes an avo, while the 1st to the 14th gives 14, which does not. A reversed
            // range counts below 1, so it returns false.
            return periodoFim.Subtract(periodoInicio).Days + 1 >= 15;
        }

        public void AlterarDataInicioAquisicaoComSuspensao()
        {
            DataInicioAquisicao = SuspensaoFim.AddDays(1);
        }

        public void AlterarDataInicioControle()
        {
            NovaDataInicio = SuspensaoFim.AddDays(1);
        }

        public void AlterarDataFimAquisicaoComAvos(int avos)
        {
            // Example: a NovaDataInicio of 2020-05-10 with 9 avos gives 2021-02-10 minus one day,
            // which is 2021-02-09.
            DataFimAquisicao = NovaDataInicio.AddMonths(avos).AddDays(-1);
        }

        public void AlterarDataFimAquisicaoComSuspensao()
        {
            // Adds one calendar month to the suspension end; an end of 2020-06-30 gives
            // 2020-07-30.
            DataFimAquisicao = SuspensaoFim.AddMonths(1);
        }

        public void AlterarDataFimUltimoAvoComMaisDeQuinzeDias()
        {
            DataFimAquisicao = SuspensaoInicio.AddDays(-1);
        }

        private bool EstaEmSuspensaoContrato(DateTime periodoInicio, DateTime periodoFim)
        {
            // Interval overlap test with inclusive ends on both sides.
            return periodoFim >= SuspensaoInicio && periodoInicio <= SuspensaoFim;
        }
    }
}
