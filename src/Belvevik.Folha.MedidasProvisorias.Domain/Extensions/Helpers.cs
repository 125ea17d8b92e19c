/*
 * Extension that turns an exact yyyyMMdd string into a DateTime.
 */
using System;
using System.Globalization;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Extensions
{
    public static class Helpers
    {
        public static DateTime ConverterFormatoData(this string value)
        {
            var culture = new CultureInfo("pt-BR");
            // The success flag is discarded, so empty, null or malformed input returns
            // DateTime.MinValue instead of throwing.
            DateTime.TryParseExact(value, "yyyyMMdd", culture, DateTimeStyles.None, out DateTime result);
            return result;
        }
    }
}
