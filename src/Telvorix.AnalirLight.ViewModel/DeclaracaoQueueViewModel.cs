/*
 * Keeps a local cache database of IRPF declaration XML files in step with the IRPF folder under
 * the installation path, and shows the sync history as a queue. File-watcher events from the event
 * bus are handled only for an authenticated user and are routed by change type to save, rename,
 * delete or content-update handlers. Each handler turns the path and XML into a
 * DeclaracaoArquivoDetail through ExtractFileInfo, looks up the cached row by exercise year and
 * Cpf, writes the cache, records a history entry and asks the declaration service to process the
 * row by id. A user-context refresh loads the user and the permitted year, rebuilds the list and
 * scans the folder on a background task. The shared userContext supplies the login and license
 * number stamped on rows.
 */
using AutoMapper;
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Enums;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Domain.Services;
using Telvorix.AnalirLight.Resources;

namespace Telvorix.AnalirLight.ViewModel
{
    public class DeclaracaoQueueViewModel : TelvorixViewModel
    {
        private readonly ILogger _logger;
        private readonly IRepository _repository;
        private readonly IEventBus _eventBus;
        private readonly IDeclaracaoArquivoCacheRepository _declaracaoCacheRepository;
        private readonly IDeclaracaoArquivoSincronizarRepository _declaracaoHistoryRepository;
        private readonly IConfigurationLocator _configLocator;
        private IAppService<DeclaracaoCommand> _declaracaoService;
        /// <summary>
        /// Starts as an empty instance and is replaced on each user-context refresh; its Login and
        /// NumeroCol are written into cache and history rows.
        /// </summary>
        private UserContext userContext = new UserContext();
        private List<fileWatcherEventData> fileWatcherEventData;
        /// <summary>
        /// Captured on the constructing thread so the bound collection can be cleared on that
        /// thread even when handlers run elsewhere.
        /// </summary>
        private Dispatcher dispatcher;
        /// <summary>
        /// Installation root for the configured base year; CheckForExistingFilesInFolder strips
        /// this prefix plus a backslash to get the relative names that ExtractFileInfo splits.
        /// </summary>
        private string _watcherPath = string.Empty;
        private string _totalDeclaracoCount;
        private string _anoBase = string.Empty;
        /// <summary>
        /// The watched declarations folder, built as the installation path followed by \IRPF and
        /// the base year.
        /// </summary>
        private string _caminhoPastaIRPF = string.Empty;
        /// <summary>
        /// Used as the search pattern passed to GetFiles when scanning the folder.
        /// </summary>
        private string allowedFileType = string.Empty;
        private bool _isReSyncButtonVisible;
        public ICollection<DeclaracaoViewModel> DeclaracaoList { get; set;} = new ObservableCollection<DeclaracaoViewModel>();
        /// <summary>
        /// An item with IsError whose RetryCount has reached this value counts as finally failed;
        /// such items show the resync button and are reset by the resync command.
        /// </summary>
        public int MaxRetryCount { get; }
        public string TotalDeclaracoCount
        {
            get { return _totalDeclaracoCount; }
            set
            {
                SetField(ref _totalDeclaracoCount, value, "TotalDeclaracoCount");
            }
        }
        public bool IsReSyncButtonVisible
        {
            get { return _isReSyncButtonVisible; }
            set
            {
                SetField(ref _isReSyncButtonVisible, value, "IsReSyncButtonVisible");
            }
        }

        /// <summary>
        /// A new RelayCommand is built on every read, and it ignores its parameter.
        /// </summary>
        public System.Windows.Input.ICommand EnableForResyncAllFailDeclaracao
        {
            get
            {
                return new RelayCommand(param => enableForResyncAllFailDeclaracao());
            }
        }

        /// <summary>
        /// Set only by the user-context refresh; until then it keeps its default of 0, and saves
        /// and renames only go ahead when a file's year equals this value.
        /// </summary>
        public int PermittedAnoExercicio { get; private set; }

        public DeclaracaoQueueViewModel(IEventBus eventBus, IRepository repository,
            IDeclaracaoArquivoCacheRepository declaracaoCacheRepository, ILogger logger,
            IDeclaracaoArquivoSincronizarRepository declaracaoHistoryRepository)
        {
            _logger = logger;
            _declaracaoCacheRepository = declaracaoCacheRepository;
            _declaracaoHistoryRepository = declaracaoHistoryRepository;
            _repository = repository;
            _eventBus = eventBus;
            // The declaration service and the configuration locator come from the static
            // container, not from constructor parameters.
            _declaracaoService = TelvorixDepedencyContainer.Get<IAppService<DeclaracaoCommand>>();
            fileWatcherEventData = new List<fileWatcherEventData>();
            DeclaracaoList = new ObservableCollection<DeclaracaoViewModel>();
            dispatcher = Dispatcher.CurrentDispatcher;
            _configLocator = TelvorixDepedencyContainer.Get<IConfigurationLocator>();
            _anoBase = _configLocator.GetConfigValue("Telvorix.AnalirAnoBase");
            _watcherPath = Telvorix.AnalirLight.Core.Utils.GetInstallationPath(_anoBase);
            _caminhoPastaIRPF = _watcherPath + @"\IRPF" + _anoBase;
            allowedFileType = _configLocator.GetConfigValue("Telvorix.AllowedFileType");
            // Convert.ToInt32 throws on a non-numeric config value, so a bad setting fails
            // construction.
            MaxRetryCount = Convert.ToInt32(_configLocator.GetConfigValue("Telvorix.MaxRetryCount"));
            // From here on the three handlers are live; the user-context event has to arrive
            // before file events produce rows stamped with a real login and year.
            _eventBus.Subscribe<NotifyUserContextRefreshEvent>(GetDeclaracaoUserContext);
            _eventBus.Subscribe<FileWatcherEvent>(FileWatcherEventHandler);
            _eventBus.Subscribe<TrayDataRefreshNotificationEvent>(TrayDataRefreshEventHandler);
        }

        /// <summary>
        /// Change types other than the four handled ones fall through with no action.
        /// </summary>
        private void FileWatcherEventHandler(FileWatcherEvent obj)
        {
            if (ViewModelLocator.IsUserAuthenticated)
            {
                switch (obj.fileEventType)
                {
                    case WatcherChangeTypes.Created:
                        SaveFileDataInCacheDb(obj.fileName, obj.Fullpath);
                        break;
                    case WatcherChangeTypes.Renamed:
                        UpdateNewNameInCacheDb(obj.fileName, obj.Fullpath, obj.OldName);
                        break;
                    case WatcherChangeTypes.Deleted:
                        // For a deleted folder, the row for the folder's Cpf is removed first,
                        // then DeleteFiles runs with the same names as for a single file.
                        if (obj.IsFolderEventTriggered)
                        {
                            HandleFolderDelete(obj.fileName, obj.Fullpath);
                        }
                        DeleteFiles(obj.fileName, obj.Fullpath);
                        break;
                    case WatcherChangeTypes.Changed:
                        UpdateFileContent(obj.fileName, obj.Fullpath);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the folder mode of ExtractFileInfo, which splits the full path rather than a
        /// relative name.
        /// </summary>
        private void HandleFolderDelete(string folderName, string fullpath)
        {
            var declaracaoDetail = ExtractFileInfo(null, fullpath, folderName);
            var declaracao = _declaracaoCacheRepository
                .Get(declaracaoDetail.AnoExercicio, declaracaoDetail.Cpf);
            if (declaracao != null)
            {
                DeleteFileFromCacheDb(declaracao);
            }
        }

        /// <summary>
        /// Acts only on files already cached. The XML is reread and compared with the cached row;
        /// if nothing changed it stops. Otherwise the cached Id is copied so Update overwrites that
        /// row, and the service is queued only when Update reports rows affected. No history entry
        /// is written here.
        /// </summary>
        private void UpdateFileContent(string fileName, string fullpath)
        {
            var declaracaoDetail = ExtractFileInfo(fileName, fullpath);
            var cacheDeclaracao = _declaracaoCacheRepository.Get(declaracaoDetail.AnoExercicio, declaracaoDetail.Cpf);
            if(cacheDeclaracao != null)
            {
                _logger.Info($"UpdateFileContent - {declaracaoDetail} - {Newtonsoft.Json.JsonConvert.SerializeObject(declaracaoDetail)}.");
                _logger.Info($"UpdateFileContent - {cacheDeclaracao} -  {Newtonsoft.Json.JsonConvert.SerializeObject(cacheDeclaracao)}");
                var reader = new XmlDeclaracaoReader(fullpath);
                var read_result = reader.GetDadosContribuinteXml();
                if(!reader.IsDeclaracaoAlterada(cacheDeclaracao, read_result))
                {
                    _logger.Info("Os dados da declaração são os mesmo presentes na base.");
                    return;
                }
                declaracaoDetail.Id = cacheDeclaracao.Id;
                if(_declaracaoCacheRepository.Update(declaracaoDetail) > 0)
                {
                    _logger.Info("Update na base local efetuado com sucesso!");
                    _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = cacheDeclaracao.Id });
                }
            }
        }
        /// <summary>
        /// Although declared async it never awaits. It runs synchronously up to Task.Run, and the
        /// folder scan then continues in the background without being awaited.
        /// </summary>
        private async void GetDeclaracaoUserContext(NotifyUserContextRefreshEvent obj)
        {
            userContext = _repository.Get<UserContext>().FirstOrDefault();
            if (userContext != null)
            {
                // int.Parse throws if the configured base year is not numeric.
                userContext.PermittedAnoExercicio = int.Parse(_configLocator.GetConfigValue("Telvorix.AnalirAnoBase"));
                UpdateDeclaracaoQueue();
                // The queue is rebuilt before the permitted year is published, so the scan started
                // below already sees the new year.
                PermittedAnoExercicio = userContext.PermittedAnoExercicio;
                Task.Run(() =>
                {
                    CheckForExistingFilesInFolder();
                });
            }
        }
        static object wLock = new object();

        /// <summary>
        /// Catches up on changes made while nothing was watching. Files accessed after the newest
        /// cached timestamp are saved, then cache rows whose path no longer exists are deleted.
        /// </summary>
        private void CheckForExistingFilesInFolder()
        {
            var allCacheRecords = _declaracaoCacheRepository.GetAll();
            // DataArquivoAtualizacao is stored as a string, so the ordering is by text and the
            // winner is converted back with Convert.ToDateTime.
            var dbDateTime = allCacheRecords.OrderByDescending(d => d.DataArquivoAtualizacao)?.FirstOrDefault()?.DataArquivoAtualizacao;
            // With no cache rows this stays at default(DateTime), so any file with a later access
            // time passes the filter below.
            DateTime lastReadDateTime = default(DateTime);
            if (dbDateTime != null)
            {
                lastReadDateTime = Convert.ToDateTime(dbDateTime);
            }

            DirectoryInfo directory = new DirectoryInfo(_caminhoPastaIRPF);
            // Returning here also skips the deletion pass, so cache rows are kept when the folder
            // is missing.
            if (!Directory.Exists(_caminhoPastaIRPF))
            {
                return;
            }
            var directoryFiles = directory.GetFiles(allowedFileType, SearchOption.AllDirectories);
            // A file qualifies when its own last-access time or its directory's, with milliseconds
            // dropped, is later than the last read point.
            foreach (var f in directoryFiles.Where(f => lastReadDateTime.Day == 0 ||
            (f.LastAccessTime.TrimMilliseconds()) > lastReadDateTime.TrimMilliseconds()
            || (f.Directory.LastAccessTime.TrimMilliseconds()) > lastReadDateTime.TrimMilliseconds()).ToArray())
            {
                // The relative name keeps the IRPF segment first. For example,
                // IRPFnnnn\a\b\CPF-x\f.xml has five parts, which is the shape ExtractFileInfo
                // expects.
                if (f.FullName.Contains(@"IRPF" + _anoBase))
                {
                    //Check whether file is in IRPF folder.
                    var fileName = f.FullName.Replace(_watcherPath + @"\", "");
                    SaveFileDataInCacheDb(fileName, f.FullName);
                    // Spaces saves half a second apart, so a scan of N qualifying files takes at
                    // least N × 0.5 s.
                    Thread.Sleep(500);

                }
            }

            //Delete file from cache db if file does not exist in the directory.
            foreach (var declaracao in allCacheRecords.Where(c => !directoryFiles.Any(d => d.FullName == c.Path)))
            {
                DeleteFileFromCacheDb(declaracao);
            }
        }

        /// <summary>
        /// Two modes. File mode splits a relative name and fills fields only when there are exactly
        /// five parts, while Path, dates and license are always set. Folder mode splits the full
        /// path and needs exactly six parts. Any exception is logged and the partly filled detail
        /// is returned, so callers see defaults such as year 0 rather than an error.
        /// </summary>
        private DeclaracaoArquivoDetail ExtractFileInfo(string fileName, string fullpath, string folderName = null)
        {
            var declaracaoDetail = new DeclaracaoArquivoDetail();
            try
            {
                
                //New XML file is added.
                if (string.IsNullOrEmpty(folderName))
                {
                    var fileInfo = fileName.Split('\\');
                    //File added
                    if (fileInfo.Length == 5)
                    {
                        _logger.Info($"ExtractFileInfo - Extraindo dados XML: {fullpath}");
                        // Takes the characters after the first four of the first part, so IRPFnnnn
                        // gives nnnn. A part shorter than four characters gives 0, and exactly
                        // four characters makes Convert.ToInt32 fail on an empty string, which the
                        // catch handles.
                        declaracaoDetail.AnoExercicio = fileInfo[0].Length >= 4 ? Convert.ToInt32(fileInfo[0].Substring(4)) : 0;
                        // The Cpf folder may carry a suffix after a hyphen; only the text before
                        // the first hyphen is kept.
                        declaracaoDetail.Cpf = fileInfo[3].Contains("-") ? fileInfo[3].Split('-').First() : fileInfo[3];
                        declaracaoDetail.ArquivoNome = fileInfo.LastOrDefault();

                        // Year, Cpf and name are assigned before the XML is read, so they remain
                        // set even if reading fails and the catch runs.
                        var reader = new XmlDeclaracaoReader(fullpath);
                        var contribuinte = reader.GetDadosContribuinteXml();
                        _logger.Info($"ExtractFileInfo - Dados XML: {Newtonsoft.Json.JsonConvert.SerializeObject(contribuinte)}");
                        declaracaoDetail.Nome = contribuinte.Nome;
                        declaracaoDetail.Apelido = contribuinte.Apelido;
                        declaracaoDetail.DDD = contribuinte.DDD;
                        declaracaoDetail.Celular = contribuinte.Celular;
                        declaracaoDetail.NumReciboTransmitido = contribuinte.NumReciboTransmitido;
                        declaracaoDetail.Email = contribuinte.Email;
                        declaracaoDetail.DataNascimento = contribuinte.DataNascimento;
                    }
                    declaracaoDetail.Path = fullpath;
                    var fileInfo2 = new FileInfo(fullpath);
                    declaracaoDetail.DataArquivoCriacao = fileInfo2.CreationTime.ToString();
                    // The update timestamp is the later of the file's and its directory's
                    // last-access times, stored as text.
                    declaracaoDetail.DataArquivoAtualizacao = (fileInfo2.LastAccessTime >= fileInfo2.Directory.LastAccessTime) ?
                        fileInfo2.LastAccessTime.ToString() : fileInfo2.Directory.LastAccessTime.ToString();
                    declaracaoDetail.LicenseNumeroCol = userContext.NumeroCol.ToString();

                }
                else
                {
                    var fileInfo = fullpath.Split('\\');
                    if (fileInfo.Length == 6)
                    {
                        // In a six-part full path the third part is the IRPF year folder and the
                        // sixth part is the Cpf folder being deleted.
                        declaracaoDetail.AnoExercicio = fileInfo[2].Length >= 4 ? Convert.ToInt32(fileInfo[2].Substring(4)) : 0;
                        declaracaoDetail.Cpf = fileInfo[5];
                        declaracaoDetail.ArquivoNome = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Info($"File Path: {fullpath}");
                _logger.Error(ex);
            }

            return declaracaoDetail;
        }

        /// <summary>
        /// Returns the FluentValidation IsValid result of DeclaracaoValidator for the detail.
        /// </summary>
        private bool ValidateFile(DeclaracaoArquivoDetail declaracaoDetail)
        {
            var validator = new DeclaracaoValidator();
            var result = validator.Validate(declaracaoDetail);
            if (result.IsValid)
            {
                return true;
            }
            return false;
        }

        private void SaveFileDataInCacheDb(string fileName, string fullpath)
        {
            var declaracaoDetail = ExtractFileInfo(fileName, fullpath);
            var cachedDeclaracao = _declaracaoCacheRepository.Get(declaracaoDetail.AnoExercicio, declaracaoDetail.Cpf);
            //Check whether the selected ano exercicio of file is permitted by this version of application
            if (declaracaoDetail.AnoExercicio == PermittedAnoExercicio)
            {
                var validator = ValidateFile(declaracaoDetail);
                var reader = new XmlDeclaracaoReader(fullpath);
                var read_result = reader.GetDadosContribuinteXml();
                // A cached row is skipped only when the XML reads successfully and shows no
                // change; a null read result falls through to validation.
                if(cachedDeclaracao != null && read_result!=null)
                {
                    if (!reader.IsDeclaracaoAlterada(cachedDeclaracao, read_result))
                    {
                        _logger.Info("SaveFileDataInCacheDb - Xml e dados na base não possuem diferença");
                        return;
                    }
                }
                // Invalid files are dropped silently here, unlike the rename path, which records
                // an invalid status.
                if (validator == true)
                {
                    // The positive value returned by Save is used directly as the row Id in the
                    // service command.
                    int result = _declaracaoCacheRepository.Save(declaracaoDetail);
                    if (result > 0)
                    {
                        _logger.Info($"SaveFileDataInCacheDb - declaracaoDetail = {Newtonsoft.Json.JsonConvert.SerializeObject(declaracaoDetail)}");
                        _logger.Info("SaveFileDataInCacheDb - XML salvo na base com sucesso.");
                        int response = AddOrUpdateDeclaracaoHistory(declaracaoDetail, MessageResources.msgStoredCache);
                        // The service is queued only after the history entry is saved, which has
                        // already rebuilt the visible list.
                        if (response > 0)
                        {
                            _logger.Info($"SaveFileDataInCacheDb - declaracaoDetail = {Newtonsoft.Json.JsonConvert.SerializeObject(declaracaoDetail)}");
                            _logger.Info($"SaveFileDataInCacheDb - Atualizando dados na base DeclaracaoHistory");
                            _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = result });
                            
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// The old relative name is parsed to find the cached row by year and file name, with Cpf
        /// passed as null. If found and in the permitted year, the new name is validated: a valid
        /// name updates the same Id, writes history and queues the service, while an invalid one
        /// only records an invalid status. An uncached old name is treated as a new file.
        /// </summary>
        private void UpdateNewNameInCacheDb(string fileName, string fullpath, string oldName)
        {
            var declaracaoDetail = ExtractFileInfo(oldName, fullpath);
            var cachedDeclaracao = _declaracaoCacheRepository.Get(declaracaoDetail.AnoExercicio, null, declaracaoDetail.ArquivoNome);
            if (cachedDeclaracao != null)
            {
                var declaracaoDetail_updated = ExtractFileInfo(fileName, fullpath);
                if (cachedDeclaracao.AnoExercicio == PermittedAnoExercicio)
                {
                    if (ValidateFile(declaracaoDetail_updated))
                    {
                        declaracaoDetail_updated.Id = cachedDeclaracao.Id;
                        if (_declaracaoCacheRepository.Update(declaracaoDetail_updated) > 0)
                        {
                            if (AddOrUpdateDeclaracaoHistory(declaracaoDetail_updated, MessageResources.msgUpdatedInLocalDb) > 0)
                            {
                                _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = declaracaoDetail_updated.Id });
                            }
                        }
                    }
                    else
                    {
                        AddOrUpdateDeclaracaoHistory(declaracaoDetail_updated, MessageResources.msgFileOrPathInvalid);
                    }
                }
            }
            else
            {
                SaveFileDataInCacheDb(fileName, fullpath);
            }
        }

        /// <summary>
        /// The file is already gone, but year and Cpf come from the path before any XML read, so
        /// the lookup still works.
        /// </summary>
        private void DeleteFiles(string fileName, string fullpath)
        {
            var declaracaoDetail = ExtractFileInfo(fileName, fullpath);
            var deleteDeclaracao = _declaracaoCacheRepository.Get(declaracaoDetail.AnoExercicio, declaracaoDetail.Cpf);
            if(deleteDeclaracao != null)
            {
                DeleteFileFromCacheDb(deleteDeclaracao);
            }
        }

        /// <summary>
        /// The service removes its record for the Id before the cache row is deleted; the history
        /// entry is written last and refreshes the list.
        /// </summary>
        private void DeleteFileFromCacheDb(DeclaracaoArquivoDetail declaracaoDetail)
        {
            _declaracaoService.DeleteDeclaracaoArquivo(declaracaoDetail.Id);
            _declaracaoCacheRepository.Delete(declaracaoDetail);
            AddOrUpdateDeclaracaoHistory(declaracaoDetail, MessageResources.msgDeletedFromLocalCacheDb);
        }

        /// <summary>
        /// Maps the cache detail to a history row with the static AutoMapper Mapper, stamps the
        /// status and current login, and rebuilds the queue only when Save returns a positive
        /// value. Callers use the return value to decide whether to queue the service.
        /// </summary>
        private int AddOrUpdateDeclaracaoHistory(DeclaracaoArquivoDetail declaracaoDetail,
            string status)
        {
            var historyDetail = Mapper.Map<DeclaracaoArquivoSincronizarDetail>(declaracaoDetail);
            historyDetail.Status = status;
            historyDetail.AtualizadoPor = userContext.Login;
            var resp = _declaracaoHistoryRepository.Save(historyDetail);
            if(resp > 0)
            {
                UpdateDeclaracaoQueue();
            }
            return resp;
        }

        /// <summary>
        /// The old collection is cleared on the dispatcher thread because the view may be bound to
        /// it. A new collection then replaces it, and the change is raised by hand because the
        /// DeclaracaoList setter does not notify.
        /// </summary>
        private void UpdateDeclaracaoQueue()
        {
            var declaracoes = GetDeclaracoes();
            dispatcher.Invoke((Action)(() =>
            {
                DeclaracaoList.Clear();
            }));
            DeclaracaoList = new ObservableCollection<DeclaracaoViewModel>(declaracoes);
            OnPropertyChanged("DeclaracaoList");
            // For example, three history rows give the text "Total : 3".
            TotalDeclaracoCount = "Total : " + DeclaracaoList.Count().ToString();
            try
            {
                // With MaxRetryCount 3, an error item at RetryCount 3 shows the button, while one
                // at RetryCount 2 does not.
                IsReSyncButtonVisible = (DeclaracaoList.Any(d => d.IsError && !(d.RetryCount < MaxRetryCount)));
            }
            catch(Exception ex)
            {
                _logger.Error("Erro ao atualizar lista de declarações. ",ex);
            }
        }

        private IEnumerable<DeclaracaoViewModel> GetDeclaracoes()
        {
            IEnumerable<DeclaracaoViewModel> declaracaoList = new List<DeclaracaoViewModel>();
            // When the install path is empty or the IRPF folder is missing, a single placeholder
            // row is shown instead of the history.
            if (!string.IsNullOrEmpty(_watcherPath) && Directory.Exists(_caminhoPastaIRPF))
            {
                // Only history rows created or last updated by the current login are listed; the
                // query is lazy and runs when UpdateDeclaracaoQueue copies it into the collection.
                declaracaoList = _declaracaoHistoryRepository.GetAll().Where(d => string.Equals(d.CriacaoPor, userContext.Login) || string.Equals(d.AtualizadoPor, userContext.Login))
                    .Select(d => Mapper.Map<DeclaracaoViewModel>(d));
            }
            else
            {
                declaracaoList = new List<DeclaracaoViewModel>()
                {
                    new DeclaracaoViewModel
                    {
                        AnoExercicio = _anoBase,
                        Status = @"Não encontrado IRPF " + _anoBase + " instalado na máquina."
                    }
                };
            }

            return declaracaoList;
        }

        private void TrayDataRefreshEventHandler(TrayDataRefreshNotificationEvent obj)
        {
            UpdateDeclaracaoQueue();
        }

        /// <summary>
        /// For each finally failed item, the history row is fetched by year and Cpf, its retry
        /// count is reset to 0, and it is marked for retry under the current login. The list is
        /// rebuilt once after all saves.
        /// </summary>
        private void enableForResyncAllFailDeclaracao()
        {
            foreach (var declaracao in DeclaracaoList.Where(d => d.IsError && !(d.RetryCount < MaxRetryCount)))
            {
                // AnoExercicio is held as text on the view model, so it is converted back to an
                // int for the lookup.
                var declaracaoDetail = _declaracaoHistoryRepository.Get(Convert.ToInt32(declaracao.AnoExercicio), declaracao.Cpf);
                declaracaoDetail.retryCount = 0;
                declaracaoDetail.Status = MessageResources.msgSyncFailRetry;
                declaracaoDetail.AtualizadoPor = userContext.Login;
                _declaracaoHistoryRepository.Save(declaracaoDetail);
            }
            UpdateDeclaracaoQueue();
        }
    }
}
