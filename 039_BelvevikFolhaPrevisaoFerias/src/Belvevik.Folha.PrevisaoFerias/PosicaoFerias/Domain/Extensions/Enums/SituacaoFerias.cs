using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums
{
    public enum SituacaoFerias : int
    {
        [Description("Vencido")]
        Vencido = 0,

        [Description("À Vencer")]
        AVencer = 1,

        [Description("Perdido (Faltas)")]
        PerdidoFaltas = 2,

        [Description("Perdido (Afastamento)")]
        PerdidoAfastamento = 3
    }
}
