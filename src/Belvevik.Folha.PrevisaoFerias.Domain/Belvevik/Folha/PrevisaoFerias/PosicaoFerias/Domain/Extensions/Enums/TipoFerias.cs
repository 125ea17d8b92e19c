/*
 * Vacation kind, normal or collective; Normal is an alias that shares value 0 with FeriasNormal.
 */
using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums
{
    public enum TipoFerias : int
    {
        [Description("FeriasNormal")]
        FeriasNormal = 0,
        Normal = FeriasNormal,

        [Description("FeriasColetivas")]
        FeriasColetivas = 1
    }
}
