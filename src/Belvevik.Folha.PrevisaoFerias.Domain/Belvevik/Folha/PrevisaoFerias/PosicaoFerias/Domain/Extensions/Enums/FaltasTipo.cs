/*
 * Absence unit selector, days or hours, with None as the zero default; the hour handler queries
 * absences with Horas.
 */
using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums
{
    public enum FaltasTipo : int
    {
        [Description("Default")]
        None = 0,

        [Description("Dias")]
        Dias = 14,

        [Description("Horas")]
        Horas = 15
    }
}
