/*
 * Turns absences and leave into vacation days lost. More than 180 days on leave forfeits the whole
 * entitlement. Otherwise, absences are rounded to whole days and mapped to a loss per avo in
 * bands, and the result is capped at the entitlement.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class DiasPerdidosAppServiceHandler : IDiasPerdidosAppServiceHandler
    {
        public double GetDiasPerdidosPorFalta(int avos, double faltas, double diasDireito)
        {
            // Convert.ToInt32 rounds halves to the even number, so 5.5 absences become 6, which
            // enters the first band, while 14.5 become 14.
            return GetDiasPerdidosPeriodoProporcional(Convert.ToInt32(faltas), avos, diasDireito);
        }

        public double RetornarDiasPerdidos(int avos, double diasAfastados, double faltas, double diasDireito)
        {
            if (diasAfastados > 180)
            {
                return diasDireito;
            }

            if (faltas > 0)
            {
                var perdido = GetDiasPerdidosPorFalta(avos, faltas, diasDireito);
                // Caps the loss at the entitlement: with 12 avos and 30 absences the band gives
                // 18, so an entitlement of 15 yields 15.
                return diasDireito > perdido ? perdido : diasDireito;
            }

            return 0;
        }

        private double GetDiasPerdidosPeriodoProporcional(int faltas, int avos, double diasDireito)
        {
            // A negative avos count is used as its absolute value.
            if (avos < 0)
            {
                avos *= -1;
            }

            // Bands per avo are 6–14 absences for 0.5, 15–23 for 1, 24–32 for 1.5 and 33 or more
            // for the whole entitlement, with fewer than 6 costing nothing. For example, 8 avos
            // with 10 absences lose 4 days.
            if (faltas >= 6 && faltas < 15)
            {
                return avos * 0.5;
            }

            if (faltas >= 15 && faltas < 24)
            {
                return avos * 1D;
            }

            if (faltas >= 24 && faltas < 33)
            {
                return avos * 1.5;
            }

            if (faltas >= 33)
            {
                return diasDireito;
            }

            return 0;
        }
    }
}
