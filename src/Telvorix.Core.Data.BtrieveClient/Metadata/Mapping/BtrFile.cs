/*
 * Holds the data dictionary of one Btrieve file: its name, buffer and page sizes, key count, owner
 * protection, and its lists of fields and indexes.
 */
using System.Collections.Generic;

namespace Telvorix.Core.Data.BtrieveClient.Metadata.Mapping
{
    /// <summary>
    /// Dicionário de dados de um arquivo btrieve (o template .DIR).
    /// </summary>
    public class BtrFile
    {
        public BtrFile()
        {
            // Both lists start empty, so a new instance never has null Fields or Index until a
            // setter assigns null.
            Fields = new List<BtrField>();
            Index = new List<BtrIndex>();
        }

        public string FileName { get; set; }

        public short BufferSize { get; set; }

        public short PageSize { get; set; }

        public byte NumberKeys { get; set; }

        public bool IsProtected { get; set; }

        public string Owner { get; set; }

        public List<BtrField> Fields { get; set; }

        public List<BtrIndex> Index { get; set; }
    }
}
