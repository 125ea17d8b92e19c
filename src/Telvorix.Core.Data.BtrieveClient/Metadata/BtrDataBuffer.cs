namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// Descritor da leitura estendida (Data) e o tamanho do buffer que recebe a resposta (Length).
    /// </summary>
    public class BtrDataBuffer
    {
        public BtrDataBuffer(uint length, byte[] data)
        {
            Length = length;
            Data = data;
        }

        public uint Length { get; }

        public byte[] Data { get; }
    }

    /// <summary>
    /// Especificação do arquivo devolvida pela operação Stat.
    /// </summary>
    public class BtrStatFile
    {
        public int RecLen { get; set; }

        public int PageSize { get; set; }

        public int NumberKeys { get; set; }

        public long NumberRecords { get; set; }
    }
}
