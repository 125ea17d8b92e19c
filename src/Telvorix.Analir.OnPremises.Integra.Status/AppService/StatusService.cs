/*
 * Writes each taxpayer status record as a JSON file named after its CPF. The file goes in a
 * dados\retornostatus folder under a base directory read from the machine registry.
 * GerarJsonStatus reads the registry again on every record, checks the target path, creates the
 * folder if needed and overwrites any existing file.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Telvorix.Analir.OnPremises.Integra.Status.Model;

namespace Telvorix.Analir.OnPremises.Integra.Status.AppService
{
    public class StatusService
    {
        public StatusService()
        {

        }

        /// <summary>
        /// Records are written in list order. With duplicate CPFs, only the last record's file
        /// remains. An exception on one record stops the loop, and files written before it stay on
        /// disk.
        /// </summary>
        public void SaveStatusContribuintes(List<StatusModel> statusModels)
        {
            foreach (var contribuinteStatus in statusModels)
            {
                GerarJsonStatus(contribuinteStatus);
            }
        }

        private void GerarJsonStatus(StatusModel contribuinteStatus)
        {
            var baseFilesDirectory = GetBelvevikDiretorio() + @"\dados\retornostatus";
            var existsDirectory = Directory.Exists(baseFilesDirectory);

            var filesPath = baseFilesDirectory + $@"\{contribuinteStatus.CpfContribuinte}.json";

            var fullBaseDirectory = Path.GetFullPath(baseFilesDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullFilePath = Path.GetFullPath(filesPath);

            // Rejects a CPF that resolves outside the folder; for example, "..\x" points one level
            // up. The check runs before the folder is created, so a rejected record writes
            // nothing.
            if (!fullFilePath.StartsWith(fullBaseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("CPF do contribuinte inválido para nome de arquivo: " + contribuinteStatus.CpfContribuinte);
            }

            if (!existsDirectory)
            {
                Directory.CreateDirectory(baseFilesDirectory);
            }

            File.WriteAllText(filesPath, JsonConvert.SerializeObject(contribuinteStatus));
        }

        private static string GetBelvevikDiretorio()
        {
            try
            {
                string belvevikDir;

                using (var registryKey64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var registry = registryKey64.OpenSubKey($@"SOFTWARE\WOW6432Node\Belvevik\PrAnalir\2020\DIR_P\", false))
                {
                    // Prefers the UNC value and falls back to the key's default value when UNC is
                    // missing or empty.
                    belvevikDir = (string)registry.GetValue("UNC");

                    if (string.IsNullOrEmpty(belvevikDir))
                        belvevikDir = (string)registry.GetValue(string.Empty);
                }

                return belvevikDir;
            }
            catch (Exception ex)
            {
                // Any failure, a missing key included, is rethrown as a plain Exception carrying
                // the original message text.
                throw new Exception(
                    message: "Falha ao obter o caminho do diretório Belvevik.win. " + ex.Message
                );
            }
        }
    }
}
