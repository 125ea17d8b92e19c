using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums
{
    public enum FeriasPosicaoTipo : int
    {
        [Description("Vencido")]
        Vencido = 0,

        [Description("À Vencer")]
        AVencer = 1,

        [Description("Origem")]
        Origem = 2,

        [Description("Todos")]
        Todos = 99
    }
}
