/*
 * Status of an acquisition period: overdue, due later, pending, in use, or lost through absences
 * or leave. NaoExiste is -1 and, unlike every other member, has no Description attribute.
 */
using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums
{
    public enum SituacaoFerias : int
    {
        NaoExiste = -1,

        [Description("Vencido")]
        Vencido = 0,

        [Description("À Vencer")]
        AVencer = 1,

        [Description("Pendente")]
        Pendente = 2,

        [Description("Em Gozo")]
        EmGozo = 3,

        [Description("Perdido (Faltas)")]
        PerdidoFaltas = 4,

        [Description("Perdido (Afastamento)")]
        PerdidoAfastamento = 5
    }
}
