/*
 * Enum and collection helpers: they read the DescriptionAttribute text of an enum member, build a
 * map from every value of an enum type to that text, and remove collection items that match a
 * predicate in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvorix.AnalirLight.Contracts
{
    public static class EnumExtensions
    {
        public static string GetDescription(this System.Enum enumValue)
        {
            var output = enumValue.ToString();
            var attributes = (DescriptionAttribute[])enumValue.GetType().GetField(output).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Only the first DescriptionAttribute counts; without one, the member name is
            // returned.
            return attributes.Length > 0 ? attributes[0].Description : output;
        }

        public static Dictionary<T, string> GetDictionary<T> ()
            where T : struct, System.IComparable, System.IFormattable, System.IConvertible
        {
            var type = typeof(T);
            // The generic constraints cannot require an enum, so this runtime check throws for any
            // other struct.
            if (!type.IsEnum)
            {
                throw new System.ArgumentException();
            }

            var result = new Dictionary<T, string>();
            foreach (T value in System.Enum.GetValues(type))
            {
                // Going through dynamic lets the boxed T bind to the Enum extension at runtime.
                dynamic enumValue = value;
                result.Add(value, GetDescription(enumValue));
            }

            return result;
        }

        public static void RemoveAll<T>(this ICollection<T> collection, System.Func<T, bool> predicate)
        {
            for (var i = 0; i < collection.Count; i++)
            {
                var item = collection.ElementAt(i);
                if (predicate(item))
                {
                    collection.Remove(item);
                    // Stepping back re-checks slot i, which now holds the next item; removing
                    // index 2 re-tests index 2 instead of skipping.
                    i--;
                }
            }
        }
    }
}
