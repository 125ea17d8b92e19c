/*
 * Appends a timestamped message and a blank line to a per-day log file in a "logs\Get" folder
 * under the application's base directory, creating the folder when it is absent.
 */
using System;
using System.IO;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;

namespace Belvevik.OnPremises.EContador.Infra.Logger
{
    public class GravarArquivoDeLog : IGravarArquivoDeLog
    {
        public void CriarArquivoDeLog(string mensagem, string filePath)
        {
            try
            {
                
                string diretorioLogs = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\Get";
               

                if (!Directory.Exists(diretorioLogs))
                {
                    Directory.CreateDirectory(diretorioLogs);
                }
                // The current date is in the file name, so each calendar day gets its own file.
                string nomeArquivo = "ExecutionIntegration-" + DateTime.Now.ToString("dd-MM-yyyy") + ".log";
                // The true argument opens the file for appending, so earlier entries from the same
                // day are kept.
                var arquivoLog = new StreamWriter(Path.Combine(diretorioLogs, nomeArquivo), true);
                arquivoLog.WriteLine(DateTime.Now + ": " + mensagem);
                arquivoLog.WriteLine();
                arquivoLog.Flush();
                arquivoLog.Close();
            }
            catch (Exception e)
            {
                // Any failure, such as directory creation or file access, is rethrown with the
                // original as the inner exception.
                throw new Exception("Erro ao criar o arquivo de log: " + e.Message, e);
            }
        }
    }
}
