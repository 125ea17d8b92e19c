/*
 * Left-pads digit-only codes with zeros; blank or non-digit input comes back unchanged.
 */
using System.Linq;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources
{
    public static class StringExtensions
    {
        public static string IncluirZerosEsquerda(this string codigo, int numeroZeros)
        {
            if (string.IsNullOrWhiteSpace(codigo) || !codigo.All(char.IsDigit)) return codigo;

            long.TryParse(codigo, out var codigoInteiro);

            // The D format only pads: with 4, "7" gives "0007" and "12345" stays as it is. A run
            // of digits too large for long parses to 0.
            var formatted = $"D{numeroZeros}";
            var saida = codigoInteiro.ToString(formatted);

            return saida;
        }
    }
}
