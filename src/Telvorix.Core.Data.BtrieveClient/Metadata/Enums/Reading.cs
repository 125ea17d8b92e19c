/*
 * Read codes with explicit values. None is 0 and the rest run contiguously from 5 to 13, so
 * casting 1 to 4 gives unnamed values.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum Reading
    {
        None = 0,

        Igual = 5,

        Proximo = 6,

        Anterior = 7,

        Maior = 8,

        MaiorIgual = 9,

        Menor = 10,

        MenorIgual = 11,

        Primeiro = 12,

        Ultimo = 13
    }
}
