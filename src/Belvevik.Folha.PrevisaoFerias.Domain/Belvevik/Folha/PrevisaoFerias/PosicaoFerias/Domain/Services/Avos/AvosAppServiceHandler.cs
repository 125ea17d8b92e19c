/*
 * Counts month-long windows, each starting on the start date's day, in which at least 15 days fall
 * inside the range; the last window is clipped to the end date.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Avos
{
    public class AvosAppServiceHandler : IAvosAppServiceHandler
    {
        public int Calcular(DateTime inicio, DateTime fim)
        {
            // DateTime.MinValue is treated as a missing date here.
            if (inicio == DateTime.MinValue) throw new ArgumentNullException("inicio");

            if (fim == DateTime.MinValue) throw new ArgumentNullException("fim");

            int result = 0;
            // Example: 2020-01-10 to 2020-03-05 gives 3 windows of 31, 25 and -4 days, so the
            // result is 2.
            var totalMeses = ((fim.Year - inicio.Year) * 12) + (fim.Month - inicio.Month + 1);
            var ativo = inicio;
            var periodoFim = inicio.AddMonths(1).AddDays(-1);
            for (int i = 0; i < totalMeses; i++)
            {
                if (DateTime.Compare(periodoFim, fim) > 0) periodoFim = fim;

                if (periodoFim.Subtract(ativo).Days + 1 >= 15) result += 1;

                ativo = ativo.AddMonths(1);
                periodoFim = ativo.AddMonths(1).AddDays(-1);
            }

            return result;
        }
    }
}
