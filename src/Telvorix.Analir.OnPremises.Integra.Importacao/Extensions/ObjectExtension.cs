/*
 * Object helpers that tolerate null: a guard that throws on null, and conversions to int and
 * string that fall back to 0 or an empty string instead of failing.
 */
using System;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Extensions
{
    public static class ObjectExtension
    {
        public static object ThrowIfNull(this object o, string objName = null)
        {
            if (o == null)
            {
                throw new ArgumentNullException(objName ?? nameof(o));
            }

            return o;
        }

        public static bool IsNull(this object o)
        {
            return o == null;
        }

        public static int ConvertToInt32(this object o)
        {
            if (o.IsNull())
            {
                return 0;
            }

            // Parses the ToString text. So "42" and the integer 42 both give 42, while "4.2",
            // non-numeric text or values outside int range give 0.
            if (int.TryParse(o.ToString(), out var i))
            {
                return i;
            }

            return 0;
        }

        public static int? ConvertToInt32OrNull(this object o)
        {
            // Only null yields null. A non-null value that does not parse still yields 0.
            return o.IsNull() ? null : (int?)o.ConvertToInt32();
        }

        public static string ConvertToString(this object o)
        {
            return o.IsNull() ? string.Empty : o.ToString().Trim();
        }
    }
}
