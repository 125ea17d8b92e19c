/*
 * Parses pt-BR date strings and measures month lengths. It also builds the capitalized abbreviated
 * month names that GpsDiasViewModel uses to find its MensalistaDias properties.
 */
using System;
using System.Globalization;

namespace Belvevik.Folha.Afastamento.Domain.Extensions
{
    public static class HelperExtension
    {
        public static DateTime ConverterFormatoData(this string value)
        {
            return ConverterFormatoData(value, "yyyyMMdd");
        }

        public static DateTime ConverterFormatoData(this string value, string mascara)
        {
            mascara = string.IsNullOrEmpty(mascara) ? "yyyyMMdd" : mascara;
            var cultureInfo = new CultureInfo("pt-BR");
            // On a failed parse retorno keeps DateTime.MinValue, so bad input returns 1 January of
            // year 1 rather than throwing.
            DateTime.TryParseExact(value, mascara, cultureInfo, DateTimeStyles.None, out var retorno);
            return retorno;
        }

        public static int UltimoDiaMes(this DateTime value)
        {
            return DateTime.DaysInMonth(value.Year, value.Month);
        }

        public static string NomeMesAbreviado(this DateTime value)
        {
            // Strips the period and title-cases the result, so "mar." becomes "Mar".
            return new CultureInfo("pt-BR").DateTimeFormat.GetAbbreviatedMonthName(value.Month).Replace(".", string.Empty).Capitalizar();
        }

        public static string Capitalizar(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Lowercasing first matters because ToTitleCase leaves all-caps words unchanged.
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
            }

            return string.Empty;
        }

        public static int UltimoDiaMes(this string value)
        {
            // A yyyyMM value gets "01" appended: "202402" becomes "20240201" and yields 29. Null
            // or empty becomes "01", which fails to parse and yields 31 from MinValue's January.
            value = string.IsNullOrEmpty(value) || value.Length == 6 ? value + "01" : value;
            return UltimoDiaMes(value , "yyyyMMdd");
        }

        public static int UltimoDiaMes(this string value, string mascara)
        {
            return UltimoDiaMes(value.ConverterFormatoData(mascara));
        }
    }
}
