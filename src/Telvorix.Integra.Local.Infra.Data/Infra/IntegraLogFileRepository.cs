/*
 * Gathers the text logs from the local log directory, gzips each one and uploads it to a blob
 * container, then deletes uploaded files that were not written today. Upload first resolves the
 * blob folder from machine info, which may also push that info upstream. It then filters files by
 * size and write date and logs the chosen paths. Finally it starts one upload per file, with at
 * most MaxParallelUpload running at once. Nothing is cached between calls; the machine info,
 * compression and logger services are the only collaborators.
 */
using Microsoft.Azure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Enum;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    /// <summary>
    /// Repositório de arquivos de log
    /// </summary>
    public class IntegraLogFileRepository : IIntegraLogFileRepository
    {
        /// <summary>
        /// Cap on uploads in flight; with ten files, the fourth upload starts only after one of the
        /// first three completes.
        /// </summary>
        private const int MaxParallelUpload = 3;
        /// <summary>
        /// Only top-level files in this fixed directory whose names match the pattern are
        /// considered; subdirectories are not searched.
        /// </summary>
        private const string SearchPattern = "soltalin.integra.local.*.txt";
        private const string LogPath = @"C:\log";
        /// <summary>
        /// Length cap for the machine-derived folder segment; longer values are cut, not rejected.
        /// </summary>
        private const int MaxSizeBlobFolder = 100;
        private readonly IMachineInfoRepository _machineInfoRepository;
        private readonly IGZipCompression _gzipCompression;
        private readonly IIntegraLogger _logger;

        /// <summary>
        /// Construtor
        /// </summary>
        public IntegraLogFileRepository(IMachineInfoRepository machineInfoRepository, IGZipCompression gzipCompression, IIntegraLogger logger)
        {
            _machineInfoRepository = machineInfoRepository ?? throw new ArgumentNullException(nameof(machineInfoRepository));
            _gzipCompression = gzipCompression ?? throw new ArgumentNullException(nameof(gzipCompression));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Upload dos logs para o blob.
        /// </summary>
        public async Task Upload(LogFileUploadModel parametros)
        {
            if (parametros is null)
            {
                throw new ArgumentNullException(nameof(parametros));
            }

            // Holds every started upload, finished or not, so WhenAll below surfaces any failure;
            // a failing upload does not stop later files from starting.
            var tasks = new List<Task>();

            var folder = GetBlobFolderName(parametros);

            // Seleciona os logs que serão enviados
            var filesToUpload = GetFiles(parametros.FiltroUltimaAlteracao, parametros.DiasPassados);

            // Imprime os logs selecionados
            PrintArquivosSelecionados(filesToUpload);

            foreach (var file in filesToUpload)
            {
                // Durante o upload garante que sempre esta concorrendo um maximo de MaxParallelUpload arquivos
                if (tasks.Count(t => !t.IsCompleted) >= MaxParallelUpload)
                {
                    // WhenAny only waits and does not rethrow, so a faulted upload still frees its
                    // slot here.
                    await Task.WhenAny(tasks.Where(t => !t.IsCompleted)).ConfigureAwait(false);
                }

                // The private overload starts running immediately; its task is stored, not
                // awaited.
                tasks.Add(Upload(parametros.ContainerUri, parametros.NumeroCol, folder, file));
            }

            // Aguarda todos os uploads concorrentes pararem e seus resultados
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        private void PrintArquivosSelecionados(IEnumerable<FileInfo> filesToUpload)
        {
            string message = "Logs selecionados...";
            _logger.Info(GetType().Name, message);

            foreach (var f in filesToUpload)
            {
                _logger.Info(GetType().Name, f.FullName);
            }
        }

        /// <summary>
        /// Zero-length files are never uploaded, and unknown filter values select nothing. With
        /// LastDays and diasPassados 2, only files last written two or more days before today pass.
        /// A null diasPassados counts as 0, so every file up to and including today passes.
        /// </summary>
        private bool FileSelection(FileInfo fileInfo, DateSelection filtroUltimaAlteracao, int? diasPassados)
        {
            if (fileInfo.Length == 0)
            {
                return false;
            }

            switch (filtroUltimaAlteracao)
            {
                case DateSelection.All:
                    return true;

                case DateSelection.LastDays:
                    return fileInfo.LastWriteTime.Date <= DateTime.Today.AddDays(-diasPassados ?? 0);

                case DateSelection.Today:
                    return fileInfo.LastWriteTime.Date == DateTime.Today;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Blocks on the machine info upload before reading the info, so GetInfo runs after that
        /// call. The folder is MachineGuid|Name, truncated to 100 characters.
        /// </summary>
        private string GetBlobFolderName(LogFileUploadModel parametros)
        {
            _machineInfoRepository.UploadIfRequiredAsync(parametros.WebAdmEndpoint, parametros.NumeroCol, parametros.JwtTokenOptions).GetAwaiter().GetResult();
            var machineInfo = _machineInfoRepository.GetInfo();
            var blobFolder = $"{machineInfo.MachineGuid}|{machineInfo.Name}";
            // Blobstorage tem limite de 110 carateres nos endereços
            if (blobFolder.Length > MaxSizeBlobFolder)
            {
                blobFolder = blobFolder.Substring(0, MaxSizeBlobFolder);
            }

            return blobFolder;
        }

        private IEnumerable<FileInfo> GetFiles(DateSelection filtroUltimaAlteracao, int? diasPassados)
        {
            string message = "Obtendo logs...";
            _logger.Info(GetType().Name, message);

            var dirInfo = new DirectoryInfo(LogPath);
            // ToList fixes the selection once, so the logging pass and the upload loop see the
            // same files.
            return dirInfo.GetFiles(SearchPattern, SearchOption.TopDirectoryOnly)
                .Where(fileinfo => FileSelection(fileinfo, filtroUltimaAlteracao, diasPassados)).ToList();
        }

        /// <summary>
        /// Builds the blob name numeroCol/folder/name-without-extension and compresses the whole
        /// file in memory before uploading it. The local file is deleted only after the upload
        /// succeeds and only if it was not written today, so the current day's log stays and is
        /// sent again on later runs.
        /// </summary>
        private async Task Upload(Uri containerUri, string numeroCol, string folder, FileInfo fileInfo)
        {
            var fileName = numeroCol + "/" + folder + "/" + Path.GetFileNameWithoutExtension(fileInfo.FullName);

            // A name already ending in digits shaped like yyyy-MM-dd is kept as is; otherwise a
            // dot and the last-write date in that format are appended.
            if (!Regex.IsMatch(fileName, @"\d{4}-\d{2}-\d{2}$"))
            {
                // Adiciona a data ao final do nome do arquivo caso a data não esteja presente no nome do arquivo --> Retrocompatibilidade
                fileName += "." + fileInfo.LastWriteTime.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            var fileBytes = _gzipCompression.Compress(File.ReadAllBytes(fileInfo.FullName));

            // Envio para o blob storage do arquivo
            await new CloudBlobContainer(containerUri)
                .GetBlockBlobReference(fileName)
                .UploadFromByteArrayAsync(fileBytes, 0, fileBytes.Length)
                .ConfigureAwait(false);

            // Se o arquivo não for do dia corrente o arquivo é excluído
            if (fileInfo.LastWriteTime.Date != DateTime.Today)
            {
                fileInfo.Delete();
            }
        }
    }
}
