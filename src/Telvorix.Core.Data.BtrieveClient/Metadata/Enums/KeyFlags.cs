using System;

namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    /// <summary>
    /// The bits combine with |, and declaration order does not follow bit order. For example,
    /// DUPLICATE | MODIFICABLE = 0x0003; cast the result to Int16 for KeySpecType.KeyFlags.
    /// </summary>
    [Flags]
    public enum KeyFlags : short
    {
        None = 0,

        /// <summary>
        /// Modicável.
        /// </summary>
        MODIFICABLE = 0x0002,

        /// <summary>
        /// Esta é uma especificação de segmento.
        /// </summary>
        SEGMENT = 0x0010,

        /// <summary>
        /// Chave duplicada.
        /// </summary>
        DUPLICATE = 0x0001,

        FLAGAUT = 0x0100
    }
}
