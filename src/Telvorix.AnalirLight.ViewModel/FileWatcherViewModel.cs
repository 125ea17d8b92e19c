/*
 * Watches an installation folder tree for file events and turns them into FileWatcherEvent
 * messages on the event bus. Created, Changed and Renamed events from the main watcher, and
 * Deleted events from the data-folder watcher, are first held in a memory cache under the file
 * name with an absolute expiry. The cache removal callbacks publish an event only when an entry
 * expires. Further events for the same name during that window are dropped. The main watcher's
 * Deleted events are published at once. Configuration is read in the constructor, and
 * AddFileWatcherOnDirectory must be called afterwards to start watching.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;

namespace Telvorix.AnalirLight.ViewModel
{
    public class FileWatcherViewModel
    {
        private readonly ILogger _logger;
        private readonly IEventBus _eventBus;
        private readonly IRepository _repository;
        /// <summary>
        /// Set once in the constructor from the first UserContext in the repository, or null if
        /// there is none.
        /// </summary>
        UserContext userContext;

        /// <summary>
        /// Both cache fields refer to MemoryCache.Default, so file and folder entries share one
        /// store keyed by event name.
        /// </summary>
        private readonly MemoryCache _memCache;
        /// <summary>
        /// One policy object is reused for every entry, and each handler resets its
        /// AbsoluteExpiration just before adding.
        /// </summary>
        private readonly CacheItemPolicy _cacheItemPolicy;

        private readonly MemoryCache _memFolderCache;
        private readonly CacheItemPolicy _cacheItemPolicyFolder;

        /// <summary>
        /// Delay in milliseconds; for example, a DelayFileEventInSeconds of 3 gives 3000.
        /// </summary>
        private readonly int CacheTimeMilliseconds;

        private string watcherPath = string.Empty;
        private string allowedFileType = string.Empty;
        public FileWatcherViewModel(IEventBus eventBus, ILogger logger, IRepository repository)
        {
            _logger = logger;
            _eventBus = eventBus;
            _repository = repository;
            _memCache = MemoryCache.Default;
            _cacheItemPolicy = new CacheItemPolicy
            {
                RemovedCallback = OnRemovedFromCache
            };

            _memFolderCache = MemoryCache.Default;
            _cacheItemPolicyFolder = new CacheItemPolicy
            {
                RemovedCallback = OnRemovedFromFolderCache
            };

            var configurationLocator = TelvorixDepedencyContainer.Get<IConfigurationLocator>();
            var anoBase = configurationLocator.GetConfigValue("Telvorix.AnalirAnoBase");
            watcherPath = Utils.GetInstallationPath(anoBase);
            allowedFileType = configurationLocator.GetConfigValue("Telvorix.AllowedFileType");
            // Convert.ToInt32 throws on non-numeric text and returns 0 for null, which makes
            // entries expire immediately.
            CacheTimeMilliseconds = 1000 * Convert.ToInt32(configurationLocator.GetConfigValue("Telvorix.DelayFileEventInSeconds"));
            GetUserContext();
        }
       

        private void GetUserContext()
        {
            userContext = _repository.Get<UserContext>().FirstOrDefault();
        }

        /// <summary>
        /// Assigns new watchers to the caller's references only when both the root and its IRPF
        /// data folder exist; otherwise the references are left untouched.
        /// </summary>
        public void AddFileWatcherOnDirectory(ref FileSystemWatcher watcher, ref FileSystemWatcher watcherFolder)
        {
            var anoBase = TelvorixDepedencyContainer.Get<IConfigurationLocator>().GetConfigValue("Telvorix.AnalirAnoBase").ToString();
            // The data folder is watcherPath followed by \IRPF, the configured base value and
            // \aplicacao\dados.
            if (Directory.Exists(watcherPath) && Directory.Exists(watcherPath + "\\IRPF"+ anoBase + "\\aplicacao\\dados"))
            {
                watcher = new FileSystemWatcher();
                watcherFolder = new FileSystemWatcher();

                watcher.Path = watcherPath;

                // Set the notify filter, include subdirectories, file type and apply event
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastAccess;
                watcher.IncludeSubdirectories = true;
                // Filter takes the configured pattern as is, so only matching names raise events.
                watcher.Filter = allowedFileType;

                // Create handler for all events
                watcher.Created += new FileSystemEventHandler(Watcher_Created);
                watcher.Renamed += new RenamedEventHandler(Watcher_Renamed);
                watcher.Deleted += new FileSystemEventHandler(Watcher_Deleted);
                watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
                watcher.EnableRaisingEvents = true;


                // This watcher sees only the data folder itself, since IncludeSubdirectories is
                // false, and handles only renames and deletions.
                watcherFolder.Path = watcherPath + "\\IRPF" + anoBase + "\\aplicacao\\dados";
                watcherFolder.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastAccess;
                watcherFolder.IncludeSubdirectories = false;
                watcherFolder.Renamed += new RenamedEventHandler(WatcherFolder_Renamed);
                watcherFolder.Deleted += new FileSystemEventHandler(WatcherFolder_Deleted);
                watcherFolder.EnableRaisingEvents = true;

            }

        }
        private void WatcherFolder_Deleted(object sender, FileSystemEventArgs e)
        {
            // Expiry is set before AddOrGetExisting, so the entry stores this deadline; if the
            // name is already cached, the existing entry and its deadline stay and this event is
            // discarded.
            _cacheItemPolicyFolder.AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(CacheTimeMilliseconds);
            _memFolderCache.AddOrGetExisting(e.Name, e, _cacheItemPolicyFolder);

            _logger.Log(new LogEntry { Message = "Delete file in azure", Event = LogEventType.Info });
        }

        /// <summary>
        /// Lists every file under watcherPath, including subfolders, that matches allowedFileType,
        /// regardless of the argument passed in.
        /// </summary>
        private FileInfo[] getFilesFromFolder(string fullPath)
        {
            DirectoryInfo di = new DirectoryInfo(watcherPath);
            FileInfo[] txtfiles = di.GetFiles(allowedFileType, SearchOption.AllDirectories);

            return txtfiles;
        }

        private void WatcherFolder_Renamed(object sender, RenamedEventArgs e)
        {
        }

        /// <summary>
        /// Deletions from the main watcher bypass the cache and are published immediately.
        /// </summary>
        private void Watcher_Deleted(Object sender, FileSystemEventArgs e)
        {
            _eventBus.Publish(
                       new FileWatcherEvent()
                       {
                           fileName = e.Name,
                           Fullpath = e.FullPath,
                           fileEventType = e.ChangeType
                       });


            _logger.Log(new LogEntry { Message = "Delete file in azure", Event = LogEventType.Info });
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            _cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(CacheTimeMilliseconds);
            // With a 3000 ms delay, a rename at 0 s followed by a change to the same name at 1 s
            // leaves only the rename cached; it is published when the entry expires.
            _memCache.AddOrGetExisting(e.Name, e, _cacheItemPolicy);

            _logger.Log(new LogEntry { Message = "change file name in azure", Event = LogEventType.Info });
        }

        private void Watcher_Created(Object sender, FileSystemEventArgs e)
        {
            _cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(CacheTimeMilliseconds);
            _memCache.AddOrGetExisting(e.Name, e, _cacheItemPolicy);
        }

        private void Watcher_Changed(Object sender, FileSystemEventArgs e)
        {
            _cacheItemPolicy.AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(CacheTimeMilliseconds);
            _memCache.AddOrGetExisting(e.Name, e, _cacheItemPolicy);
        }


        /// <summary>
        /// Publishes the cached folder event with IsFolderEventTriggered set once its delay has run
        /// out.
        /// </summary>
        private void OnRemovedFromFolderCache(CacheEntryRemovedArguments args)
        {
            // Entries removed for any reason other than expiry, such as explicit removal or
            // eviction, publish nothing.
            if (args.RemovedReason != CacheEntryRemovedReason.Expired)
                return;

            var eventArgs = (FileSystemEventArgs)args.CacheItem.Value;

            _eventBus.Publish(
                       new FileWatcherEvent()
                       {
                           fileName = eventArgs.Name,
                           Fullpath = eventArgs.FullPath,
                           fileEventType = eventArgs.ChangeType,
                           IsFolderEventTriggered = true
                       });
        }

        /// <summary>
        /// Publishes the debounced main-watcher event once its entry expires, adding OldName for
        /// renames.
        /// </summary>
        private void OnRemovedFromCache(CacheEntryRemovedArguments args)
        {
            if (args.RemovedReason != CacheEntryRemovedReason.Expired)
                return;

            var eventArgs = (FileSystemEventArgs)args.CacheItem.Value;
            if (eventArgs.ChangeType == WatcherChangeTypes.Renamed)
            {
                // RenamedEventArgs derives from FileSystemEventArgs, so a Renamed change type
                // means the stored value can be cast to read OldName.
                var renamedEventArgs = (RenamedEventArgs)args.CacheItem.Value;

                _eventBus.Publish(
                       new FileWatcherEvent()
                       {
                           fileName = eventArgs.Name,
                           Fullpath = eventArgs.FullPath,
                           fileEventType = eventArgs.ChangeType,
                           OldName = renamedEventArgs.OldName,
                           IsFolderEventTriggered = true
                       });
            }
            else
            {

                _eventBus.Publish(
                       new FileWatcherEvent()
                       {
                           fileName = eventArgs.Name,
                           Fullpath = eventArgs.FullPath,
                           fileEventType = eventArgs.ChangeType
                       });
            }
        }


    }
}
