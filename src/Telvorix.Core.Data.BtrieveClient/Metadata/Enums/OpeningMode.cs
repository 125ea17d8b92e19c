/*
 * File opening modes. Normal is 0 and every other mode is negative, so default(OpeningMode) is
 * Normal.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum OpeningMode
    {
        Normal = 0,

        Acelerado = -1,

        SomenteLeitura = -2,

        Verificacao = -3,

        Exclusivo = -4,

        CompartilhamentoSimples = -32,

        CompartilhamentoMultiplo = -64
    }
}
