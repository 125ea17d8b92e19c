/*
 * String date helpers. InverterData turns "25/12/2020" or "25122020" into "20201225" and returns
 * an empty string for null or empty input. ConverterFormatoData parses yyyyMMdd text into a
 * DateTime.
 */
using System;
using System.Globalization;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Helpers
{
    public static class Helpers
    {
        public static string InverterData(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            value = value.Replace("/", string.Empty);

            return value.Substring(4, 4) + value.Substring(2, 2) + value.Substring(0, 2);
        }

        public static DateTime ConverterFormatoData(this string value)
        {
            var cultura = new CultureInfo("pt-BR");
            // The parse result is not checked, so invalid or empty text yields DateTime.MinValue.
            DateTime.TryParseExact(value, "yyyyMMdd", cultura, DateTimeStyles.None, out DateTime dataResult);

            return dataResult;
        }
    }
}
