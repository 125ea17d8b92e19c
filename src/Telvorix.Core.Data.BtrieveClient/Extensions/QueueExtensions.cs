using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
    internal static class QueueExtensions
    {
        /// <summary>
        /// Size and Position are written as two bytes each, so values must fit in 16 bits or they
        /// are cut short.
        /// </summary>
        private const int Len = sizeof(short);

        /// <summary>
        /// Metodo que adiciona valores de bytes no queue
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="bytes"></param>
        /// <param name="count"></param>
        public static void Add(this Queue<byte> queue, byte[] bytes, int count)
        {
            queue = queue ?? new Queue<byte>();
            bytes = bytes ?? new byte[0];

            // count must not exceed the array length or indexing throws; zero or negative count
            // adds nothing.
            for (int i = 0; i < count; i++)
                queue.Enqueue(bytes[i]);
        }

        /// <summary>
        /// Metodo que adiciona valores de bytes no queue
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="bytes"></param>
        public static void Add(this Queue<byte> queue, byte[] bytes)
        {
            bytes = bytes ?? new byte[0];
            queue.Add(bytes, bytes.Length);
        }

        /// <summary>
        /// Metodo que adiciona os valores da coleção de BtrCondition no queue de bytes
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="conditions"></param>
        public static void Add(this Queue<byte> queue, IEnumerable<BtrCondition> conditions)
        {
            conditions.ToList().ForEach(item =>
             {
                 // Each condition is written as flag, size, offset, operator, link, then value
                 // text, and that order must be kept. Only the first byte of the four is kept, so
                 // the value must fit in one byte.
                 queue.Add(BitConverter.GetBytes(item.Definicao.GetHashCode()), 1);

                 queue.Add(BitConverter.GetBytes(item.Field.Size), Len);
                 // A Position of 1 is written as offset 0.
                 queue.Add(BitConverter.GetBytes(item.Field.Position - 1), Len);

                 queue.Add(BitConverter.GetBytes(item.Operador.GetHashCode()), 1);
                 queue.Add(BitConverter.GetBytes(item.Condicao.GetHashCode()), 1);

                 // Non-ASCII characters are replaced by '?'.
                 queue.Add(Encoding.ASCII.GetBytes(item.Valor));
             });
        }

        /// <summary>
        /// Metodo que adiciona os valores dos fields no queue de bytes
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="fields"></param>
        public static void Add(this Queue<byte> queue, IEnumerable<BtrField> fields)
        {
            fields.ToList().ForEach(item =>
           {
               queue.Add(BitConverter.GetBytes(item.Size), Len);
               queue.Add(BitConverter.GetBytes(item.Position - 1), Len);
           });
        }
    }
}
