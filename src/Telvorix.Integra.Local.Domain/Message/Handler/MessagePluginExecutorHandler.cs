/*
 * Runs a batch of stored messages through a plugin handler loaded from a DLL into its own
 * AppDomain. Handle records the batch's message ids in a temporary record and finds the plugin
 * file, caching the result per assembly name. ExecuteAll then gets the plugin's AppDomain, takes a
 * handler instance from a pool, initializes it if needed and executes each message in order. Every
 * outcome is reported per message through MessageUpdateResultCommand on the bus, including a
 * missing plugin or a failure to create, initialize or run it; messages skipped after cancellation
 * go back on the plugin's queue. Finally blocks return or discard the instance, mark the AppDomain
 * idle and disconnect per-message remoting objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Enum;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Infra;
using Telvorix.Integra.Local.Infra.Pool;
using Telvorix.Integra.Local.Receiver.Plugin;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessagePluginExecutorHandler : CommandHandler<MessagePluginExecutorCommand>
    {
        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;
        private readonly IMessagePluginAppDomainRepository _appDomainRepository;
        private readonly IMessagePluginPoolRepository _pluginPoolRepository;
        private readonly IIntegraQueueRepository _integraQueueRepository;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IReceiverProcessingRepository _receiverProcessingRepository;
        private readonly IMessageTempRepository _messageTempRepository;
        /// <summary>
        /// Maps "&lt;plugin&gt;.dll" to the file found on disk. Entries are added only when a file
        /// is found and are never removed or refreshed in this class, so a missing plugin is
        /// searched for again on every batch.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileInfo> _pluginFileInfoCache = new ConcurrentDictionary<string, FileInfo>();
        /// <summary>
        /// Serializes the disk search, so concurrent batches for an uncached plugin do not scan the
        /// paths at the same time; reads that hit the cache skip the lock.
        /// </summary>
        private readonly object _pluginFileInfoCacheLock = new object();

        public MessagePluginExecutorHandler(IBusHandler bus, IIntegraLogger logger, IMessagePluginAppDomainRepository appDomainRepository, IMessagePluginPoolRepository pluginPoolRepository, IIntegraQueueRepository integraQueueRepository, IDateTimeRepository dateTimeRepository, IReceiverProcessingRepository receiverProcessingRepository, IMessageTempRepository messageTempRepository)
            : base(bus)
        {
            _busHandler = bus ?? throw new ArgumentNullException(nameof(bus));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _appDomainRepository = appDomainRepository ?? throw new ArgumentNullException(nameof(appDomainRepository));
            _pluginPoolRepository = pluginPoolRepository ?? throw new ArgumentNullException(nameof(pluginPoolRepository));
            _integraQueueRepository = integraQueueRepository ?? throw new ArgumentNullException(nameof(integraQueueRepository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _receiverProcessingRepository = receiverProcessingRepository ?? throw new ArgumentNullException(nameof(receiverProcessingRepository));
            _messageTempRepository = messageTempRepository ?? throw new ArgumentNullException(nameof(messageTempRepository));
        }

        public override Task Handle(MessagePluginExecutorCommand message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // An empty batch returns at once, before any temp record, pool setting or log. This
            // also keeps the FirstOrDefault() calls below from returning null.
            if (!message.Entity.Messages.Any())
                return Task.FromResult(0);

            // The first message's Database stands for the whole batch. The returned id is needed
            // to delete this record once the batch is processed.
            Guid tempBatchId = _messageTempRepository.CreateForBatchIds(new MessageTempBatchModel
            {
                DateTime = _dateTimeRepository.GetNow(),
                Database = message.Entity.Messages.FirstOrDefault().Database,
                MessageIds = message.Entity.Messages.Select(m => m.Id),
                GuidCurrentSession = GuidInitializationGenerator.SessionGuid,
                RetryCount = 0
            });

            // The thread limit is applied to the pool repository on every batch, before any pool
            // is fetched in ExecuteAll.
            _pluginPoolRepository.SetThreadMax(message.Entity.ThreadsMax);

            // The plugin name also comes from the first message. For example, "Billing" gives the
            // assembly file "Billing.dll".
            string pluginName = message.Entity.Messages.FirstOrDefault().Plugin;
            _logger.Debug(GetType().Name, "Plugin " + pluginName + " iniciando...");
            string assemblyName = pluginName + ".dll";

            var fileInfo = GetPluginFileInfo(message, assemblyName);
            if (fileInfo == null)
            {
                _logger.Warning(GetType().Name, "Plugin não encontrado (" + pluginName + ").");
                // A missing plugin fails every message in the batch with no delivery time and
                // canRetry set to true.
                HandleResult(message.Entity.Messages, false, new[] { "Plugin não encontrado (" + pluginName + ")." }, true);
            }
            else
                ExecuteAll(message, fileInfo);

            // Runs after either branch, but only once ExecuteAll has returned normally.
            _messageTempRepository.Delete(tempBatchId);

            return Task.FromResult(0);
        }

        private FileInfo GetPluginFileInfo(MessagePluginExecutorCommand message, string assemblyName)
        {
            FileInfo fileInfo;

            // Fast path without the lock. The check is repeated inside the lock because another
            // thread may have added the entry while this one was waiting.
            if (_pluginFileInfoCache.TryGetValue(assemblyName, out fileInfo))
                return fileInfo;

            lock (_pluginFileInfoCacheLock)
            {
                if (_pluginFileInfoCache.TryGetValue(assemblyName, out fileInfo))
                    return fileInfo;

                return GetPluginFileInfoNoLock(message, assemblyName);
            }
        }

        private FileInfo GetPluginFileInfoNoLock(MessagePluginExecutorCommand message, string assemblyName)
        {
            FileInfo fileInfo = null;

            // Busca o arquivo de plugin em uma das paths configuradas.
            foreach (var pluginPath in message.Entity.PluginPaths)
            {
                // Paths are tried in the configured order, and the first one that holds the file
                // wins because of the break. For example, "C:\Plugins" and "Billing.dll" give
                // "C:\Plugins\Billing.dll".
                string pluginFilePath = pluginPath + @"\" + assemblyName;
                _logger.Debug(GetType().Name, "Procurando pelo arquivo de plugin " + pluginFilePath);

                // Se encontrou o pluginName na path configurada, atualiza o assembly no cache
                if (File.Exists(pluginFilePath))
                {
                    _logger.Debug(GetType().Name, "Arquivo de plugin " + pluginFilePath + " encontrado, carregando fileinfo...");
                    fileInfo = new FileInfo(pluginFilePath);
                    // Only this path is cached. TryAdd leaves any existing entry for the same key
                    // unchanged.
                    _pluginFileInfoCache.TryAdd(assemblyName, fileInfo);
                    break;
                }
            }

            return fileInfo;
        }

        private MessageRunningPluginAppDomain GetRunningAppDomain(FileInfo fileInfo, string plugin)
        {
            // The repository gets a factory that builds a fresh AppDomain; whether it is invoked
            // depends on the repository. Marking the domain busy here is undone in ExecuteAll's
            // finally block.
            var runningAppDomain = _appDomainRepository.GetObject(plugin, GetAppDomainCreator(fileInfo, plugin));

            // Informa que o app domain está sendo utilizado
            runningAppDomain.SetIdle(false);

            return runningAppDomain;
        }

        private void ExecuteAll(MessagePluginExecutorCommand message, FileInfo fileInfo)
        {
            string pluginName = message.Entity.Messages.FirstOrDefault().Plugin;

            ObjectPool<MessageRunningPluginInstance> pluginPool = null;
            MessageRunningPluginAppDomain runningAppDomain = null;
            MessageRunningPluginInstance runningPluginInstance = null;
            ReceiverActionPluginPayloadMetadata metaData = null;
            try
            {
                var firstDatabaseMessage = message.Entity.Messages.FirstOrDefault();
                // The handler type is created from the DLL by name, for example "Billing.Handler".
                string handlerName = pluginName + ".Handler";
                // This batch-level metadata uses an empty protocol and the first message's fields.
                // It keys the pool together with the domain name and is what Initialize receives.
                metaData = new ReceiverActionPluginPayloadMetadata
                {
                    Plugin = pluginName,
                    Protocolo = Guid.Empty,
                    SistemaOrigem = firstDatabaseMessage.SourceSystem,
                    TipoMensagem = firstDatabaseMessage.Type,
                    Agrupador = firstDatabaseMessage.Grouper
                };

                runningAppDomain = GetRunningAppDomain(fileInfo, pluginName);

                // The pool key includes the AppDomain's FriendlyName, which carries a new GUID for
                // every domain created, so a new domain gets its own pool. The factory builds the
                // handler inside that domain and casts the unwrapped proxy.
                pluginPool = _pluginPoolRepository.GetPool(runningAppDomain.Instance.FriendlyName, metaData, () =>
                {
                    ReceiverActionPluginHandler instanceObj;
                    instanceObj = (ReceiverActionPluginHandler)runningAppDomain.Instance.CreateInstanceFromAndUnwrap(fileInfo.FullName, handlerName);

                    return new MessageRunningPluginInstance(metaData, instanceObj);
                });

                // Returns null if getting or creating the instance failed. In that case the
                // failure results have already been sent for the whole batch.
                runningPluginInstance = GetRunningPluginInstance(message, metaData, pluginPool);

                // Pooled instances stay initialized, so Initialize runs only once per instance.
                if (runningPluginInstance != null && !runningPluginInstance.IsInitialized)
                    InitializeRunningPluginInstance(message, metaData, runningPluginInstance);

                // Checked again because a failed Initialize leaves IsInitialized false. In that
                // case no message is executed, because the batch was already failed inside
                // InitializeRunningPluginInstance.
                if (runningPluginInstance != null && runningPluginInstance.IsInitialized)
                    ExecuteRunningPluginInstanceMessages(message, runningPluginInstance);
            }
            finally
            {
                // Runs even when an earlier step throws. Only an instance that was actually
                // obtained is returned to the pool or discarded.
                if (pluginPool != null && runningPluginInstance != null)
                {
                    // Se não foi inicializado, não pode colocar a instância no pool,
                    // pois seria uma instância não inicializada;
                    // Dispose e avisa o pool que descartou o objeto sem "colocá-lo no pool.
                    if (!runningPluginInstance.IsInitialized)
                    {
                        runningPluginInstance.Dispose();
                        pluginPool.NotifyObjectDiscarded();
                    }
                    else
                    {
                        // Informa que a instância do plugin está ociosa e coloca no pool
                        runningPluginInstance.SetIdle(true);
                        pluginPool.PutObject(runningPluginInstance);
                        
                        // Limpa se quantidade de objetos ociosos extrapolou o limite
                        _pluginPoolRepository.CleanIfExceededObjectCountLimit();
                    }
                }

                // Informa que o AppDomain está ocioso
                runningAppDomain?.SetIdle(true);
            }

            // Reached only when no exception escapes the try block.
            _logger.Debug(GetType().Name, "Processamento de lote do plugin " + pluginName + " concluído.");
        }

        private Func<MessageRunningPluginAppDomain> GetAppDomainCreator(FileInfo fileInfo, string plugin)
        {
            return () =>
            {
                // The domain probes the plugin's folder plus a "<plugin>_bin" subfolder and reads
                // "<dll>.config", for example "Billing.dll.config" next to the DLL.
                var setupAppDomain = new AppDomainSetup()
                {
                    ApplicationBase = fileInfo.DirectoryName,
                    PrivateBinPath = plugin + "_bin",
                    DisallowBindingRedirects = false,
                    DisallowCodeDownload = true,
                    ConfigurationFile = fileInfo.FullName + ".config"
                };
                _logger.Debug(GetType().Name, "Plugin "+ plugin + " criando app domain...");
                // The name is "<plugin>_<new GUID>", so every created domain has a distinct
                // FriendlyName and therefore a distinct pool key.
                var appDomain = AppDomain.CreateDomain(string.Format("{0}_{1}", plugin, Guid.NewGuid()), null, setupAppDomain);

                // Retorna MessageRunningPluginAppDomain
                return new MessageRunningPluginAppDomain(plugin, appDomain);
            };
        }

        /// <summary>
        /// On failure the instance stays uninitialized, so ExecuteAll disposes it instead of
        /// pooling it. The new GUID in the message ties the log entry to the result text stored for
        /// each message.
        /// </summary>
        private void InitializeRunningPluginInstance(MessagePluginExecutorCommand message,
            ReceiverActionPluginPayloadMetadata metaData, MessageRunningPluginInstance runningPluginInstance)
        {
            try
            {
                _logger.Debug(GetType().Name, "Plugin " + metaData.Plugin + " inicializando...");
                var startDateTime = _dateTimeRepository.GetNow();
                // IsInitialized is set only after Initialize returns, and the duration is measured
                // from startDateTime.
                runningPluginInstance.Instance.Initialize(metaData);
                runningPluginInstance.IsInitialized = true;
                _receiverProcessingRepository.LogInitializeDuration(Contracts.Enum.ServicoReceiver.IntegraReceiverId, metaData.Plugin, metaData.Agrupador, startDateTime);
            }
            catch (Exception e)
            {
                string msg = $"Falha ao instanciar/inicializar o plugin {metaData.Plugin} (log GUID: {Guid.NewGuid()}).";
                _logger.Error(GetType().Name, msg, e);
                // Fails the whole batch as retryable, because no message could reach the plugin.
                HandleResult(message.Entity.Messages, false, new[] { msg }, true);
            }
        }

        /// <summary>
        /// GetObject may run the pool factory, so errors from CreateInstanceFromAndUnwrap are also
        /// caught here. Returns null on any failure after reporting the whole batch as failed.
        /// </summary>
        private MessageRunningPluginInstance GetRunningPluginInstance(MessagePluginExecutorCommand message,
            ReceiverActionPluginPayloadMetadata metaData, ObjectPool<MessageRunningPluginInstance> pluginPool)
        {
            MessageRunningPluginInstance runningPluginInstance = null;

            try
            {
                _logger.Debug(GetType().Name, "Plugin " + metaData.Plugin + " instanciando/obtendo...");
                runningPluginInstance = pluginPool.GetObject();

                // Informa que a instância do plugin está sendo utilizada
                runningPluginInstance.SetIdle(false);
            }
            catch (Exception e)
            {
                string msg = $"Falha ao instanciar o plugin {metaData.Plugin} (log GUID: {Guid.NewGuid()}).";
                _logger.Error(GetType().Name, msg, e);
                HandleResult(message.Entity.Messages, false, new[] { msg }, true);
            }

            return runningPluginInstance;
        }

        /// <summary>
        /// Messages run one at a time, in order, on the same instance. Cancellation is checked
        /// before each message, so a message already started is never interrupted.
        /// </summary>
        private void ExecuteRunningPluginInstanceMessages(MessagePluginExecutorCommand message, MessageRunningPluginInstance runningPluginInstance)
        {
            List<MessageModel> canceledMessages = new List<MessageModel>();

            // Itera sobre todos os dados recebidos no payload principal para processá-los um a um
            foreach (MessageModel pluginMessage in message.Entity.Messages)
            {
                if (message.Entity.CancellationToken.IsCancellationRequested)
                {
                    canceledMessages.Add(pluginMessage);
                    continue;
                }

                ExecutePluginInstanceMessage(message, runningPluginInstance.Instance, pluginMessage);
            }

            if (canceledMessages.Any())
            {
                // All cancelled messages are requeued as one entry on the first cancelled
                // message's PluginQueue, using its Database and every cancelled id.
                _integraQueueRepository.AddMessageAsync(canceledMessages.FirstOrDefault().PluginQueue, JsonConvert.SerializeObject(new MessagePluginQueueDataModel
                {
                    Database = canceledMessages.FirstOrDefault().Database,
                    Ids = canceledMessages.Select(m => m.Id).ToArray()
                }));
            }
        }

        private void ExecutePluginInstanceMessage(MessagePluginExecutorCommand message, ReceiverActionPluginHandler actionPluginProxy, MessageModel pluginMessage)
        {
            ReceiverActionPluginPayloadMetadata metaData = null;
            ReceiverActionPluginPayload actionPluginPayload = null;

            try
            {
                // Unlike the batch metadata, this carries the message's own protocol, its
                // Properties serialized to JSON and its try number.
                metaData = new ReceiverActionPluginPayloadMetadata
                {
                    Plugin = pluginMessage.Plugin,
                    Protocolo = pluginMessage.Protocol,
                    SistemaOrigem = pluginMessage.SourceSystem,
                    TipoMensagem = pluginMessage.Type,
                    Agrupador = pluginMessage.Grouper,
                    Propriedades = JsonConvert.SerializeObject(pluginMessage.Properties),
                    TryNumber = pluginMessage.TryNumber
                };

                actionPluginPayload = new ReceiverActionPluginPayload(pluginMessage.Data, metaData);

                ReceiverActionPluginResult actionPluginResult = null;
                // Registration errors are logged and swallowed. The finally block always calls
                // RemoveMessageProcessing, even if a later step throws.
                AddMessageProcessing(pluginMessage, message.Entity.ThreadsMax);

                var startDateTime = _dateTimeRepository.GetNow();
                // Separates a plugin that threw, whose result is sent in the catch with canRetry
                // false, from one that returned, so each message gets exactly one result.
                bool executed = false;
                try
                {
                    _logger.Debug(GetType().Name, $"Plugin {actionPluginPayload.Metadata.Plugin} executando protocolo {actionPluginPayload.Metadata.Protocolo}...");
                    actionPluginResult = actionPluginProxy.Execute(actionPluginPayload);
                    executed = true;
                }
                catch (Exception e)
                {
                    string msg = $"Falha ao executar o plugin {actionPluginPayload.Metadata.Plugin}, protocolo {actionPluginPayload.Metadata.Protocolo} (log GUID: {Guid.NewGuid()}).";
                    _logger.Error(GetType().Name, msg, e);
                    HandleResult(pluginMessage, startDateTime, false, new[] { msg }, false);
                }

                if (executed) 
                {
                    // A null result is treated as a non-retryable failure and skips the server
                    // update step.
                    if (actionPluginResult == null)
                    {
                        string msg = $"O plugin {actionPluginPayload.Metadata.Plugin} não retornou resultado, protocolo {actionPluginPayload.Metadata.Protocolo}.";
                        _logger.Error(GetType().Name, msg);
                        HandleResult(pluginMessage, startDateTime, false, new[] { msg }, false);
                        return;
                    }

                    // Success, messages and retry come from the plugin. The reply payload is
                    // handled only after the result has been sent.
                    HandleResult(pluginMessage, startDateTime, actionPluginResult.Success, actionPluginResult.Messsages, actionPluginResult.CanRetry);
                    HandleServerUpdatePayload(message, pluginMessage, actionPluginPayload, actionPluginResult);
                }
            }
            finally
            {
                // If pluginMessage.Result is null, Finish receives false and null messages.
                RemoveMessageProcessing(pluginMessage);

                // Disconnect stops these objects from receiving further remoting calls from the
                // plugin's AppDomain after each message.
                if (metaData != null)
                    RemotingServices.Disconnect(metaData);

                if (actionPluginPayload != null)
                {
                    RemotingServices.Disconnect(actionPluginPayload);
                    ReceiverActionPluginCleaner.CleanPayload(actionPluginPayload);
                }
            }            
        }
        
        private void AddMessageProcessing(MessageModel pluginMessage, int threadsMax)
        {
            try
            {
                _receiverProcessingRepository.Start(ServicoReceiver.IntegraReceiverId, pluginMessage, threadsMax);
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, "Falha ao adicionar mensagem na lista de mensagens em processamento.", e);
            }
        }

        private void RemoveMessageProcessing(MessageModel pluginMessage)
        {
            try
            {
                _receiverProcessingRepository.Finish(ServicoReceiver.IntegraReceiverId, pluginMessage.Id, pluginMessage.Result?.Success ?? false, pluginMessage.Result?.Messages);
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, "Falha ao remover mensagem da lista de mensagens em processamento.", e);
            }
        }

        /// <summary>
        /// Sends a reply only when the plugin returned a ServerUpdatePayload and the message has an
        /// OfferReturn. Errors are logged only and do not change the result that was already sent.
        /// </summary>
        private void HandleServerUpdatePayload(MessagePluginExecutorCommand message, MessageModel pluginMessage, ReceiverActionPluginPayload payload, ReceiverActionPluginResult result)
        {
            if (result.ServerUpdatePayload == null)
                return;

            if (!pluginMessage.OfferReturn.HasValue)
            {
                string msg = "Falha ao enviar payload de resposta: Oferta de retorno não encontrada." +
                             $" Plugin {payload.Metadata.Plugin}, protocolo {payload.Metadata.Protocolo} (log GUID: {Guid.NewGuid()}).";
                _logger.Error(GetType().Name, msg);
                return;
            }

            try
            {
                // Endpoint and token options come from the command; the protocol, system, grouper
                // and properties come from the original message.
                _busHandler.SendCommand<MessageModel, MessageAddForSendingCommand>(new MessageAddForSendingCommand(new MessageAddForSendingModel
                {
                    JwtTokenOptions = message.Entity.JwtTokenOptions,
                    AdmEndpoint = message.Entity.AdmEndpoint,
                    Protocol = pluginMessage.Protocol,
                    System = pluginMessage.SourceSystem,
                    Offer = pluginMessage.OfferReturn.Value,
                    Grouper = pluginMessage.Grouper,
                    Properties = pluginMessage.Properties,
                    Data = result.ServerUpdatePayload.Data
                }));
            }
            catch (Exception e)
            {
                string msg = $"Falha ao enviar payload de resposta. Plugin {payload.Metadata.Plugin}, protocolo {payload.Metadata.Protocolo} (log GUID: {Guid.NewGuid()}).";
                _logger.Error(GetType().Name, msg, e);
            }
        }
        
        /// <summary>
        /// Bus errors are logged and not rethrown, so one failed result update does not stop the
        /// rest of the batch.
        /// </summary>
        private void HandleResult(MessageModel pluginMessage, DateTime? deliveryDateTime, bool success, IEnumerable<string> messages, bool canRetry)
        {
            var r = new MessageUpdateResultModel
            {
                MessageToUpdate = pluginMessage,
                DeliveryDateTime = deliveryDateTime,
                Success = success,
                CanRetry = canRetry,
                Messages = messages
            };

            try
            {
                _busHandler.SendCommand(new MessageUpdateResultCommand(r));
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, $"Falha ao salvar resultado para o plugin: {pluginMessage.Plugin}, protocolo {pluginMessage.Protocol}: ", e);
            }
        }

        /// <summary>
        /// Batch form used for batch-wide failures: the same texts and retry flag are sent for each
        /// message, with no delivery time.
        /// </summary>
        private void HandleResult(IEnumerable<MessageModel> pluginMessages, bool success, IEnumerable<string> messages, bool canRetry)
        {
            foreach (MessageModel pluginMessage in pluginMessages)
            {
                HandleResult(pluginMessage, null, success, messages, canRetry);
            }
        }
    }
}
