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

                if (string.IsNullOrWhiteSpace(value))
                    return null;
            }

            if (convertType == typeof(string))
                return field.GetPadding(value);


            if (convertType.IsEnum)
            {
                int resut;
                if (int.TryParse(value, out resut))
                    return Enum.Parse(convertType, value);

                return Enum.ToObject(convertType, resut);
            }

            if (convertType == typeof(Guid))
                return Guid.Parse(value);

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
                    return bool.TryParse(value, out result) ? result : (value == "1");
                case TypeCode.Char:
                    return value.FirstOrDefault();
                case TypeCode.SByte:
                    sbyte reSByte;
                    return sbyte.TryParse(value, out reSByte) ? reSByte : 0;
                case TypeCode.Int16:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    short rushort;
                    short.TryParse(value, out rushort);
                    return rushort;
                case TypeCode.UInt16:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    ushort uController;
                    ushort.TryParse(value, out uController);
                    return uController;
                case TypeCode.Int32:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    int iController;
                    int.TryParse(value, out iController);
                    return iController;
                case TypeCode.UInt32:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    uint uiController;
                    uint.TryParse(value, out uiController);
                    return uiController;
                case TypeCode.Int64:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    long llridcd;
                    long.TryParse(value, out llridcd);
                    return llridcd;
                case TypeCode.UInt64:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", ",");
                    ulong ullidcd;
                    ulong.TryParse(value, out ullidcd);
                    return ullidcd;
                case TypeCode.Single:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    float flpwastatus;
                    float.TryParse(value, out flpwastatus);
                    return flpwastatus;
                case TypeCode.Double:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    double ddcidcd;
                    double.TryParse(value, out ddcidcd);
                    return ddcidcd;
                case TypeCode.Decimal:
                    value = string.IsNullOrEmpty(value) ? "0" : value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    decimal dcpwastatus;
                    decimal.TryParse(value, out dcpwastatus);
                    return dcpwastatus;
                case TypeCode.DateTime:

                    if (!string.IsNullOrEmpty(field.Format))
                        return DateTime.ParseExact(value, field.Format, CultureInfo.InvariantCulture);

                    DateTime dateTime;
                    if (DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                        return dateTime;


                    return DateTime.MinValue;
            }

            return value;
        }

        private static string GetPadding(this BtrField field, string value)
        {
            if (field.Pad == PadPosition.Left)
                return value.PadLeft((int)field.Size, field.PaddingChar);

            if (field.Pad == PadPosition.Right)
                return value.PadRight((int)field.Size, field.PaddingChar);

            return value;
        }

        /// <summary>
        /// Busca a descrição do Enum com BtrStatus
        /// </summary>
        /// <param name="btrStatus"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this BtrStatus btrStatus)
        {
            FieldInfo fi = typeof(BtrStatus).GetField(btrStatus.ToString());

            if (fi == null)
                return btrStatus.ToString();

            DescriptionAttribute descriptionAttribute = fi.GetCustomAttribute<DescriptionAttribute>();

            if (descriptionAttribute == null)
                return btrStatus.ToString();

            return descriptionAttribute.Description;
        }
    }
}
