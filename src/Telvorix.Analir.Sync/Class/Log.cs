/*
 * Appends messages to a per-day text log under the folder given by the arquivoLog app setting.
 * Both CriarLog overloads resolve the path through CriarArquivo, which creates the
 * logCompartilhamento folder, the month folder and the day file as needed, so callers need not
 * prepare anything.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Telvorix.Analir.Sync.Class
{
    public class Log
    {
        /// <summary>
        /// Writes up to two timestamped lines: an Erro line with the exception message and an
        /// Atenção line with the text. Passing both as null writes nothing but still creates the
        /// day file.
        /// </summary>
        public static void CriarLog(Exception ex, string mensagem)
        {
            using (StreamWriter outputFile = new StreamWriter(CriarArquivo(), true))
            {
                if (ex != null)
                {
                    outputFile.WriteLine($"{DateTime.Now} - Erro => {ex.Message}");
                }
                if (!String.IsNullOrEmpty(mensagem))
                {
                    outputFile.WriteLine($"{DateTime.Now} - Atenção => {mensagem}");
                }

            }
        }

        /// <summary>
        /// Appends the message as a single line, with no timestamp or prefix.
        /// </summary>
        public static void CriarLog(string message)
        {
            var file = CriarArquivo();
            List<string> linhas = new List<string>();
            linhas.Add(message);
            System.IO.File.AppendAllLines(file, linhas);
        }

        /// <summary>
        /// Builds root\logCompartilhamento\&lt;month-year&gt;\&lt;day_month_year&gt;.txt from the
        /// current local time, creating the folders and an empty file on first use. Returns an
        /// empty string when the setting is missing or empty.
        /// </summary>
        private static string CriarArquivo()
        {
            string urlOrigem = ConfigurationSettings.AppSettings["arquivoLog"];
            if (!String.IsNullOrEmpty(urlOrigem))
            {
                var urlDestino = Path.Combine(urlOrigem, "logCompartilhamento");
                CriarPasta(urlDestino);
                var urlDestinoAdd2 = Path.Combine(urlDestino, DateTime.Now.ToString("MM-yyyy"));
                CriarPasta(urlDestinoAdd2);
                var urlDestinoAdd3 = Path.Combine(urlDestinoAdd2, DateTime.Now.ToString("dd_MM_yyyy"));
                string caminho = urlDestinoAdd3 + ".txt";
                if (!File.Exists(caminho))
                {
                    File.Create(caminho).Close();
                }
                return caminho;

            }

            return string.Empty;
        }

        private static void CriarPasta(string pasta)
        {
            if (!Directory.Exists(pasta))
            {
                Directory.CreateDirectory(pasta);
            }
        }
    }
}
