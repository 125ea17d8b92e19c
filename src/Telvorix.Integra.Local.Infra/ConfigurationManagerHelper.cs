using System;
using System.ComponentModel;
using System.Configuration;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Leitura das configurações (appSettings) do programa, convertidas para o tipo pedido.
    /// </summary>
    public static class ConfigurationManagerHelper
    {
        /// <summary>
        /// Valor da chave convertido para T (texto, número, bool, enum, Uri), ou o padrão quando a chave falta ou não converte.
        /// </summary>
        public static T Initialize<T>(string key, T defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value.Trim());
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e is UriFormatException || e.InnerException is FormatException)
            {
                IntegraLogger.Instance.Warning(nameof(ConfigurationManagerHelper), $"Valor inválido '{value}' na chave '{key}', usado o padrão '{defaultValue}'.");
                return defaultValue;
            }
        }
    }
}
