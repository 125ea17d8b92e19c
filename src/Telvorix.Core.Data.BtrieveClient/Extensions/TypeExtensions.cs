/*
 * Converts between the strings held in record fields and the typed values of mapped properties,
 * and looks up status descriptions. ConvertStringToValue unwraps Nullable types, pads strings
 * through GetPadding, parses enums and Guids itself, and hands other types to TypeFormat, retrying
 * with Convert.ChangeType when that throws. ConvertValueToString goes the other way, writing enums
 * as integers, floating-point numbers with '.' as the decimal separator and dates as yyyy-MM-dd.
 * GetEnumDescription returns the DescriptionAttribute text of a BtrStatus value, or its name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
    /// <summary>
    /// Metodo extendio pora Type
    /// </summary>
    internal static class TypeExtensions
    {
        /// <summary>
        /// Converte o valor string para o type definido no PropertyInfo
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="value"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static object ConvertStringToValue(this PropertyInfo prop, string value, BtrField field)
        {
            Type underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
            Type convertType = prop.PropertyType;

            if (underlyingType != null)
            {
                convertType = underlyingType;

                // Only a Nullable property turns a blank value into null; for a non-nullable
                // property the blank string goes on to type-specific parsing, where numbers become
                // 0.
                if (string.IsNullOrWhiteSpace(value))
                    return null;
            }

            if (convertType == typeof(string))
                return field.GetPadding(value);


            if (convertType.IsEnum)
            {
                int number;
                // A numeric string such as "2" goes through Enum.Parse; when TryParse fails,
                // number has been set to 0, so Enum.ToObject returns the enum value 0.
                if (int.TryParse(value, out number))
                    return Enum.Parse(convertType, value);

                return Enum.ToObject(convertType, number);
            }

            // Guid.Parse sits outside the try block, so a malformed Guid throws directly without
            // the fallback.
            if (convertType == typeof(Guid))
                return Guid.Parse(value);

            // In the TypeFormat branches, only DateTime.ParseExact can throw, since the others use
            // TryParse or FirstOrDefault; that alone leads to the Convert.ChangeType retry.
            try
            {
                return field.TypeFormat(convertType, value);
            }
            catch (Exception ex)
            {
                try
                {
                    return Convert.ChangeType(value, convertType, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // The inner exception is the one from TypeFormat, not from Convert.ChangeType.
                    throw new FormatException("Não foi possivel converter o valor: " + value + ", para: " + prop.PropertyType.FullName + " nome: " + prop.Name, ex);
                }
            }
        }

        /// <summary>
        /// Converte o valor para string conforme o type definido em PropertyInfo
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertValueToString(this PropertyInfo prop, object value)
        {
            if (value == null)
                return string.Empty;

            if (prop != null)
            {
                // The enum is cast to int, and Type.GetTypeCode of an enum type reports its
                // underlying integer code, so the default branch writes a number such as 2 rather
                // than the member name.
                if (prop.PropertyType.IsEnum)
                    value = (int)value;

                switch (Type.GetTypeCode(prop.PropertyType))
                {
                    case TypeCode.DBNull:
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.Char:
                    case TypeCode.SByte:
                        break;
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                        // ToString follows the current culture, so 3.5 under a comma-decimal
                        // culture gives "3,5", written out as "3.5".
                        return value.ToString().Replace(',', '.');
                    case TypeCode.DateTime:
                        return String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd}", value);
                    default:
                        return value.ToString();
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Valida o formato enviado e aplica o formataçãoa
        /// </summary>
        /// <param name="field"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object TypeFormat(this BtrField field, Type type, string value)
        {
            value = value ?? string.Empty;

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    bool result;
                    // bool.TryParse accepts true or false in any letter case; otherwise only "1"
                    // counts as true, so "0" or "" give false.
                    return bool.TryParse(value, out result) ? result : (value == "1");
                case TypeCode.Char:
                    return value.FirstOrDefault();
                case TypeCode.SByte:
                    sbyte sbyteValue;
                    return sbyte.TryParse(value, out sbyteValue) ? sbyteValue : 0;
                case TypeCode.Int16:
                    // Each integer branch maps empty to "0", swaps '.' for ',' and parses with the
                    // current culture; a failed TryParse leaves 0, so bad input gives 0 instead of
                    // an exception.
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    short shortValue;
                    short.TryParse(value, out shortValue);
                    return shortValue;
                case TypeCode.UInt16:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    ushort ushortValue;
                    ushort.TryParse(value, out ushortValue);
                    return ushortValue;
                case TypeCode.Int32:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    int intValue;
                    int.TryParse(value, out intValue);
                    return intValue;
                case TypeCode.UInt32:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    uint uintValue;
                    uint.TryParse(value, out uintValue);
                    return uintValue;
                case TypeCode.Int64:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    long longValue;
                    long.TryParse(value, out longValue);
                    return longValue;
                case TypeCode.UInt64:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    ulong ulongValue;
                    ulong.TryParse(value, out ulongValue);
                    return ulongValue;
                case TypeCode.Single:
                    // The '.' becomes the current culture's decimal separator, so under a ','
                    // culture "3.5" becomes "3,5" and parses to 3.5; a failed parse gives 0.
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    float floatValue;
                    float.TryParse(value, out floatValue);
                    return floatValue;
                case TypeCode.Double:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    double doubleValue;
                    double.TryParse(value, out doubleValue);
                    return doubleValue;
                case TypeCode.Decimal:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    decimal decimalValue;
                    decimal.TryParse(value, out decimalValue);
                    return decimalValue;
                case TypeCode.DateTime:

                    // A field Format is matched exactly with the invariant culture and throws on
                    // mismatch.
                    if (!string.IsNullOrEmpty(field.Format))
                        return DateTime.ParseExact(value, field.Format, CultureInfo.InvariantCulture);

                    DateTime dateTime;
                    // Without a Format, eight digits in year, month, day order are expected;
                    // anything else gives DateTime.MinValue rather than an error.
                    if (DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                        return dateTime;


                    return DateTime.MinValue;
            }

            // Types without a branch, such as Byte, come back as the unchanged string.
            return value;
        }

        /// <summary>
        /// PadLeft and PadRight fill up to field.Size with field.PaddingChar but leave a value of
        /// Size or more characters unchanged, so nothing is truncated; any other Pad value returns
        /// the string as is.
        /// </summary>
        private static string GetPadding(this BtrField field, string value)
        {
            if (field.Pad == PadPosition.Left)
                return value.PadLeft(field.Size, field.PaddingChar);

            if (field.Pad == PadPosition.Right)
                return value.PadRight(field.Size, field.PaddingChar);

            return value;
        }

        /// <summary>
        /// Busca a descrição do Enum com BtrStatus
        /// </summary>
        /// <param name="btrStatus"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this BtrStatus btrStatus)
        {
            // ToString gives the member name for GetField; a value with no named member turns into
            // its number, which has no field, so the number string is returned.
            FieldInfo fi = typeof(BtrStatus).GetField(btrStatus.ToString());

            if (fi == null)
                return btrStatus.ToString();

            DescriptionAttribute descriptionAttribute = fi.GetCustomAttribute<DescriptionAttribute>();

            // A defined member without a DescriptionAttribute also falls back to its name.
            if (descriptionAttribute == null)
                return btrStatus.ToString();

            return descriptionAttribute.Description;
        }
    }
}
