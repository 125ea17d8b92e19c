/*
 * One term of an extended-read filter: the field, its data definition, the operator, the link to
 * the next term, and the compared value fixed to the field's size.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// Termo do filtro da leitura estendida; o valor ocupa exatamente o tamanho do campo.
    /// </summary>
    public class BtrCondition
    {
        public BtrCondition(BtrField field, FieldDefinition definicao, Condition condicao, BtrOperator operador, string valor)
        {
            Field = field;
            Definicao = definicao;
            Condicao = condicao;
            Operador = operador;
            // Pads or cuts the value to field.Size. For a size of 5, "AB" becomes "AB   ",
            // "ABCDEFG" becomes "ABCDE" and null becomes five spaces, so Tamanho always equals
            // field.Size.
            Valor = (valor ?? string.Empty).PadRight(field.Size).Substring(0, field.Size);
        }

        public BtrField Field { get; }

        public FieldDefinition Definicao { get; }

        public BtrOperator Operador { get; }

        public string Valor { get; }

        public int Tamanho => Valor.Length;

        /// <summary>
        /// Settable so that a term can be relinked after it is built, as Merge does to mark the
        /// last one End.
        /// </summary>
        public Condition Condicao { get; set; }
    }
}
