using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Metadata.Mapping
{
    /// <summary>
    /// Campo do dicionário: a propriedade da entidade (Field) e a sua posição fixa no registro.
    /// </summary>
    public class BtrField
    {
        public string Field { get; set; }

        public string FieldName { get; set; }

        public short Size { get; set; }

        public short Position { get; set; }

        public int Order { get; set; }

        public PadPosition Pad { get; set; }

        public char PaddingChar { get; set; }

        public string Format { get; set; }

        public FieldDefinition? Definition { get; set; }
    }
}
