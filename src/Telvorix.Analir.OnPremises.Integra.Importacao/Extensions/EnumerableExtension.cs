/*
 * Adds two sequence helpers: ForEach runs an action on every item with null guards, and
 * GetStringFromHash turns a byte sequence into uppercase hexadecimal text. It also nests a status
 * enum.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Extensions
{
    public static class EnumerableExtension
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Both guards throw ArgumentNullException before enumeration starts.
            source.ThrowIfNull(nameof(source));
            action.ThrowIfNull(nameof(action));

            foreach (var item in source)
            {
                try
                {
                    action(item);
                }
                catch (Exception ex)
                {
                    // The action's exception is rethrown as a plain Exception whose message is the
                    // original's full text. This stops the loop at that item and loses the
                    // original type.
                    throw new Exception(ex.ToString());
                }
            }
        }

        public static string GetStringFromHash(this IEnumerable<byte> hash)
        {
            var result = new StringBuilder();
            foreach (var x in hash)
            {
                // X2 gives two uppercase hex digits per byte. For example, bytes 10 and 255 give
                // "0AFF".
                result.Append(x.ToString("X2"));
            }

            return result.ToString();
        }

        public enum StatusPluginWorkFlow
        {
            OcorreuErroPlugin = 13,
            ArquivoXmlIntegradoComSucesso = 14
        }
    }
}
