namespace Telvorix.Core.Data.BtrieveClient.Metadata.Mapping
{
    /// <summary>
    /// Índice do dicionário: Order começa em 1, Field lista os segmentos ("CAMPO1+CAMPO2").
    /// </summary>
    public class BtrIndex
    {
        public byte Order { get; set; }

        public string Field { get; set; }

        public bool Duplicate { get; set; }

        public bool Modificable { get; set; }
    }
}
