/*
 * Concession limit choices for the vacation run. None is 99, outside the 0 to 3 range of the other
 * choices, and is labelled as the default.
 */
using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums
{
    public enum ConcessaoLimite : int
    {
        [Description("Default")]
        None = 99,

        [Description("Saldo")]
        Saldo = 0,

        [Description("TrintaDias")]
        TrintaDias = 1,

        [Description("SessentaDias")]
        SessentaDias = 2,

        [Description("Origem")]
        Origem = 3
    }
}
