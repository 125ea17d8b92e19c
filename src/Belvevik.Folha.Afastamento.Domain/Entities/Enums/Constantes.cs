/*
 * Shared numeric, text and date constants used by the leave calculations. Each one is a get-only
 * static property, so none can be reassigned at runtime.
 */
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Enums
{
    public static class Constantes
    {
        public static int DiasPagosEmpresa { get; } = 15;

        public static int DiasPerdaPeriodoAquisitivo { get; } = 180;

        public static int ProporcialCalendario { get; } = 0;

        public static int ProporcialTrintaFixos { get; } = 2;

        /// <summary>
        /// This is separate from ProporcialTrintaFixos; one holds 2 and this one holds 30, so they
        /// should not be swapped.
        /// </summary>
        public static int ProporcialTrintaDiasFixo { get; } = 30;

        public static string OcorrenciaSeguroAuxilio { get; } = ".O1.O2.O3.R..";

        public static DateTime MesControleCedido { get; } = new DateTime(2020, 1, 31);

        /// <summary>
        /// new DateTime(1, 1, 1) equals DateTime.MinValue and default(DateTime), so a DateTime that
        /// was never assigned compares equal to this value.
        /// </summary>
        public static DateTime DataInvalida { get; } = new DateTime(1, 1, 1);
    }
}
