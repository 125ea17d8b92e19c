/*
 * Appends text entries to a daily file in the folder named by the LogApp setting. Each Create
 * overload starts from the same date header and adds the log type. It then adds a message, a
 * JSON-serialized object or both, and passes the text to CriaArquivo, which adds a separator and
 * writes it under a lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Configuration;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;

using Newtonsoft.Json;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Utils
{
    public static class Log
    {
        /// <summary>
        /// Caminho da pasta de log configurado web.config/app.config.
        /// </summary>
        private static string PathLog =
            ConfigurationManager.AppSettings["LogApp"]; 

        private static readonly object PathLogLock = new object();

        /// <summary>
        /// Cria o arquivo log
        /// </summary>
        public static void Create(EnumTipoLog tipoLog, string message)
        {
            StringBuilder logCustom = CreateHeaderLog();

            logCustom.Append("\nLog Type: " + tipoLog.ToString());
            logCustom.Append("\nMessage:" + message);

            CriaArquivo(logCustom);

        }

        /// <summary>
        /// Cria o arquivo log
        /// </summary>
        public static void Create(EnumTipoLog tipoLog, StringBuilder message)
        {
            StringBuilder logCustom = CreateHeaderLog();

            logCustom.Append("\nLog Type: " + tipoLog.ToString());
            logCustom.Append(message);

            CriaArquivo(logCustom);

        }

        /// <summary>
        /// Cria o arquivo log
        /// </summary>
        public static void Create<T>(EnumTipoLog tipoLog, T model)
        {
            StringBuilder logCustom = CreateHeaderLog();

            logCustom.Append("\nLog Type: " + tipoLog.ToString());
            logCustom.Append("\nObjectType: " + typeof(T).FullName);
            logCustom.Append("\nObjeto:" + JsonConvert.SerializeObject(model));

            CriaArquivo(logCustom);
        }

        /// <summary>
        /// Cria o arquivo log
        /// </summary>
        public static void Create<T>(EnumTipoLog tipoLog, T model, string message)
        {
            StringBuilder logCustom = CreateHeaderLog();

            logCustom.Append("\nLog Type: " + tipoLog.ToString());
            logCustom.Append("\nMessage:" + message);
            logCustom.Append("\nObjectType: " + typeof(T).FullName);
            logCustom.Append("\nObjeto:" + JsonConvert.SerializeObject(model));

            CriaArquivo(logCustom);
        }

        /// <summary>
        /// Cria Arquivo de log
        /// </summary>
        private static void CriaArquivo(StringBuilder logCustom)
        {
            // "\n-".PadRight(1000, '-') yields a newline and 999 dashes, 1000 characters in all,
            // before the line break that AppendLine adds.
            logCustom.AppendLine("\n-".PadRight(1000, '-'));

            // The file name is the module name of the assembly holding Log, an underscore, the
            // local date as yyyy-MM-dd and ".logs", so each day starts a new file.
            lock (PathLogLock) // o host executa instâncias do plugin em paralelo no mesmo AppDomain
                File.AppendAllText(Path.Combine(PathLog, $"{MethodBase.GetCurrentMethod().DeclaringType.Module.Name}_" +
                              $"{DateTime.Now.ToString("yyyy-MM-dd")}" +
                              ".logs"), logCustom.ToString());
        }


        /// <summary>
        /// Each entry starts with the local time as dd-MM-yyyy HH:mm:ss, formatted with the pt-BR
        /// culture.
        /// </summary>
        private static StringBuilder CreateHeaderLog()
        {
            return  new StringBuilder("\nLog Date:" +
                                          DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss",
                                                                System.Globalization
                                                                      .CultureInfo
                                                                      .GetCultureInfo("pt-BR")));
        }
    }
}
