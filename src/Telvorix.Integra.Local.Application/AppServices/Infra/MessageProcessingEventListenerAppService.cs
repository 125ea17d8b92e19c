/*
 * Bridges message-processing status between receiver processes over a named pipe, and forwards
 * processing lifecycle commands to the bus. On the requesting side, each Request method serializes
 * a notification command that carries the sender process name and sends it to the local receiver
 * service. It then appends one snapshot for each other receiver that the processing repository
 * lists. On the answering side, OnEvent parses the incoming JSON, dispatches on its integer
 * Command and replies through the callback with a JSON snapshot built from the processing, plugin
 * pool, AppDomain and resource monitoring repositories. Start, Finish, RegisterReceiver and
 * LogInitializeDuration only turn their input into commands and send them through the bus handler.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Enum;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class MessageProcessingEventListenerAppService : NamedPipeEventListenerAppService, IMessageProcessingEventListenerAppService
    {
        /// <summary>
        /// Computed once per type, upper-cased with invariant rules, and sent as SenderProcess in
        /// every request that BuildNotificationCommandRequest builds.
        /// </summary>
        private static readonly string _currentProcessNameUpperCase = GetCurrentProccessName().ToUpperInvariant();
        private readonly IBusHandler _busHandler;
        /// <summary>
        /// Target service for every request sent to the local receiver, and the name shown in the
        /// error when a resource usage request gets no answer.
        /// </summary>
        private const string _sourceService = "TELVORIX.INTEGRA.LOCAL.RECEIVER";
        /// <summary>
        /// Passed to the base listener in the constructor as the pipe name suffix for this
        /// listener.
        /// </summary>
        private const string _pipeNameSufix = ".MessageProcessing";

        private readonly IIntegraLogger _logger;
        private readonly IMapper _mapper;
        private readonly IReceiverProcessingRepository _receiverProcessingRepository;
        private readonly IMessagePluginAppDomainRepository _messagePluginAppDomainRepository;
        private readonly IMessagePluginPoolRepository _messagePluginPoolRepository;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IResourceMonitoringRepository _resourceMonitorRepository;
        private IDisposable _messageProcessingRegistrationRemover;
        private bool _disposedValue;

        public MessageProcessingEventListenerAppService(
            IBusHandler busHandler,
            IIntegraLogger logger,
            IMapper mapper,
            IReceiverProcessingRepository receiverProcessingRepository,
            IMessagePluginAppDomainRepository messagePluginAppDomainRepository,
            IMessagePluginPoolRepository messagePluginPoolRepository,
            IDateTimeRepository dateTimeRepository,
            IResourceMonitoringRepository resourceMonitorRepository)
            : base(_pipeNameSufix, logger)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _mapper = mapper;
            _receiverProcessingRepository = receiverProcessingRepository ?? throw new ArgumentNullException(nameof(receiverProcessingRepository));
            _messagePluginAppDomainRepository = messagePluginAppDomainRepository ?? throw new ArgumentNullException(nameof(messagePluginAppDomainRepository));
            _messagePluginPoolRepository = messagePluginPoolRepository ?? throw new ArgumentNullException(nameof(messagePluginPoolRepository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _resourceMonitorRepository = resourceMonitorRepository ?? throw new ArgumentNullException(nameof(resourceMonitorRepository));
        }

        public override void StartListening(CancellationToken cancellationToken)
        {
            base.StartListening(cancellationToken);
        }

        public override void StopListening()
        {
            // The base listener is stopped before the registration is released; nulling the field
            // keeps a later StopListening or Dispose from disposing it again.
            base.StopListening();
            _messageProcessingRegistrationRemover?.Dispose();
            _messageProcessingRegistrationRemover = null;
        }

        public IEnumerable<MessageProcessingResponseVM> RequestMessageProcessing()
        {
            var retval = new List<MessageProcessingResponseVM>();

            // Request message processing para o receiver local.
            var commandRequest = BuildNotificationCommandRequest(MessageProcessingNotificationCommand.MessageProcessingRequest, Guid.NewGuid());
            // A null response means the local receiver gave no answer, so its entry is left out
            // and only the other receivers are reported.
            var resp = SendRequestEvent(commandRequest, _sourceService);
            if (resp != null)
                retval.Add(JsonConvert.DeserializeObject<MessageProcessingResponseVM>(resp));

            // Request message processing para os demais receivers.
            foreach (var receiverId in _receiverProcessingRepository.GetReceiversProcessing())
            {
                retval.Add(GetMessageProcessingByReceiverId(receiverId));
            }

            return retval;
        }

        public MessagePluginResourceUsageVM RequestResourceUsage()
        {
            // Request resource usage para o receiver local.
            var commandRequest = BuildNotificationCommandRequest(MessageProcessingNotificationCommand.MessageProcessingResourceUsageRequest, Guid.NewGuid());
            // Unlike the list requests, which skip a missing answer, this one throws
            // IntegraException when no response arrives.
            var resp = SendRequestEvent(commandRequest, _sourceService);
            if (resp == null)
                throw new IntegraException($"Falha ao consultar uso de recursos pelo serviço '{_sourceService}'.");

            return JsonConvert.DeserializeObject<MessagePluginResourceUsageVM>(resp);
        }

        /// <summary>
        /// Follows the same two steps as RequestMessageProcessing: a local entry only when the pipe
        /// answers, plus one repository snapshot for each other receiver.
        /// </summary>
        public IEnumerable<PluginInitializeTelemetryResponseVM> RequestPluginInitializeTelemetry()
        {
            var retval = new List<PluginInitializeTelemetryResponseVM>();

            // Request plugin initialize telemetry para o receiver local.
            var commandRequest = BuildNotificationCommandRequest(MessageProcessingNotificationCommand.MessageProcessingTelemetryRequest, Guid.NewGuid());
            var resp = SendRequestEvent(commandRequest, _sourceService);
            if (resp != null)
                retval.Add(JsonConvert.DeserializeObject<PluginInitializeTelemetryResponseVM>(resp));

            // Request plugin initialize telemetry para os demais receivers.
            foreach (var receiverId in _receiverProcessingRepository.GetReceiversProcessing())
            {
                retval.Add(GetPluginInitializeTelemetryByReceiverId(receiverId));
            }

            return retval;
        }

        public async Task Start(MessageProcessingStartVM data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // The view model is mapped into the model that the command carries, and ReceiverId and
            // ThreadsMax are also set on the command itself from ServiceReceiverId and ThreadsMax.
            var command = new MessageProcessingStartCommand(_mapper.Map<MessageProcessingModel>(data))
            {
                ReceiverId = data.ServiceReceiverId,
                ThreadsMax = data.ThreadsMax
            };

            await _busHandler.SendCommand(command).ConfigureAwait(false);
        }

        public async Task Finish(MessageProcessingFinishVM data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // The outcome fields are copied by hand here; no mapper is involved.
            var command = new MessageProcessingFinishCommand
            {
                ReceiverId = data.ReceiverId,
                MessageId = data.MessageId,
                Success = data.Success,
                Messages = data.Messages
            };

            await _busHandler.SendCommand(command).ConfigureAwait(false);
        }

        public async Task RegisterReceiver(Guid receiverId, string receiverName)
        {
            var command = new RegisterExternalReceiverCommand()
            {
                ReceiverId = receiverId,
                ReceiverName = receiverName
            };

            await _busHandler.SendCommand(command).ConfigureAwait(false);
        }

        public async Task LogInitializeDuration(Guid receiverId, string plugin, string grouper, DateTime startDateTime)
        {
            var command = new LogInitializeDurationCommand (receiverId, plugin, grouper, startDateTime);
            await _busHandler.SendCommand(command).ConfigureAwait(false);
        }

        protected override void OnEvent(string data, Action<string> callback)
        {
            // JObject.Parse throws on text that is not a JSON object, so malformed pipe data
            // surfaces as an exception here rather than as a logged warning.
            var json = Newtonsoft.Json.Linq.JObject.Parse(data);
            // The key must match Command exactly under ordinal comparison, so a lowercase key
            // counts as missing and no reply is sent.
            if (!json.TryGetValue("Command", StringComparison.Ordinal, out var jcommand))
            {
                _logger.Warning(GetType().Name, "Comando não identificado.");
                return;
            }

            // The integer is cast to the enum with no range check; an unknown number reaches the
            // default branch of ExecuteCommand, which logs a warning and never invokes the
            // callback.
            var command = (MessageProcessingNotificationCommand)jcommand.Value<int>();
            ExecuteCommand(command, callback);
        }

        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; the flag then makes repeated calls do nothing in this
            // class.
            base.Dispose(disposing);

            if (!_disposedValue)
            {
                if (disposing)
                {
                    _messageProcessingRegistrationRemover?.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Wraps any payload in an envelope of Command, SenderProcess and Data; the requests in
        /// this class pass a new Guid as Data.
        /// </summary>
        private static string BuildNotificationCommandRequest<TArgs>(MessageProcessingNotificationCommand serviceCommand, TArgs args)
        {
            return JsonConvert.SerializeObject(new
            {
                Command = serviceCommand,
                SenderProcess = _currentProcessNameUpperCase,
                Data = args
            });
        }

        /// <summary>
        /// Only three commands get an answer; any other value is logged and the caller's callback
        /// is never called.
        /// </summary>
        private void ExecuteCommand(MessageProcessingNotificationCommand command, Action<string> callback)
        {
            switch (command)
            {
                case MessageProcessingNotificationCommand.MessageProcessingRequest:
                    HandleRequestMessageProcessingCommand(callback);
                    break;

                case MessageProcessingNotificationCommand.MessageProcessingResourceUsageRequest:
                    HandleRequestResourcesUsageCommand(callback);
                    break;

                case MessageProcessingNotificationCommand.MessageProcessingTelemetryRequest:
                    HandleRequestPluginInitializeTelemetry(callback);
                    break;

                default:
                    _logger.Warning(GetType().Name, $"Comando desconhecido: {command}");
                    break;
            }
        }

        private void HandleRequestMessageProcessingCommand(Action<string> callback)
        {
            // Answers with the local receiver's snapshot, in the shape that the requester
            // deserializes into MessageProcessingResponseVM.
            var data = GetMessageProcessingByReceiverId(ServicoReceiver.IntegraReceiverId);
            callback.Invoke(JsonConvert.SerializeObject(data));
        }


        private MessageProcessingResponseVM GetMessageProcessingByReceiverId(Guid receiverId)
        {
            // Active items get ElapsedTime measured from StartDateTime to the current time, in
            // seconds: 2500 ms elapsed gives 2.5.
            var processing = _receiverProcessingRepository
               .GetAll(receiverId)
               .Select(p =>
               {
                   var m = _mapper.Map<MessageProcessingVM>(p);
                   m.ElapsedTime = _dateTimeRepository.GetNow().Subtract(m.StartDateTime).TotalMilliseconds / 1000.0D;
                   return m;
               });

            // Finished items measure ElapsedTime from StartDateTime to EndDateTime instead of to
            // the current time.
            var history = _receiverProcessingRepository
                .GetHistory(receiverId)
               .Select(p =>
               {
                   var m = _mapper.Map<MessageProcessingVM>(p);
                   m.ElapsedTime = m.EndDateTime.Value.Subtract(m.StartDateTime).TotalMilliseconds / 1000.0D;
                   return m;
               });

            // Only the local receiver reports a status, read from resource monitoring; other
            // receivers keep an empty string.
            string status = string.Empty;
            if (receiverId == ServicoReceiver.IntegraReceiverId)
                status = (string)_resourceMonitorRepository.GetValue("Service", "Status", "Executando");

            // Processing stays a deferred query: ThreadsCount enumerates it once and serializing
            // the response enumerates it again, which reruns the mapping and the elapsed-time
            // calculation.
            var retval = new MessageProcessingResponseVM
            {
                Name = _receiverProcessingRepository.GetReceiverName(receiverId),
                Status = status,
                Since = _receiverProcessingRepository.GetStartDateTime(receiverId),
                ThreadsMax = _receiverProcessingRepository.GetThreadsMax(receiverId),
                ThreadsCount = processing.Count(),
                ProcessingCount = _receiverProcessingRepository.GetProcessingCount(receiverId),
                Processing = processing,
                History = history
            };

            return retval;
        }

        private void HandleRequestResourcesUsageCommand(Action<string> callback)
        {
            var retval = new List<KeyValuePair<string, int>>();
            // Pools are sorted by key, and a Total entry summing all counts is put first; counts
            // A=2 and B=3 give Total 5, A 2, B 3.
            retval.AddRange(_messagePluginPoolRepository.GetPoolsCount().OrderBy(kv => kv.Key));
            retval.Insert(0, new KeyValuePair<string, int>("Total", _messagePluginPoolRepository.GetPoolsCount().Select(kv => kv.Value).Sum()));

            var resp = JsonConvert.SerializeObject(new MessagePluginResourceUsageVM
            {
                PluginPoolsCount = retval,
                PluginPoolsOther = _resourceMonitorRepository.GetSession("PluginPool").OrderBy(kv => kv.Key),
                AppDomainMonitoringEnabled = AppDomain.MonitoringIsEnabled,
                AppDomains = _messagePluginAppDomainRepository.GetResourceUsage().Select(e => new MessagePluginResourceUsageAppDomainVM
                {
                    Plugin = e.Plugin,
                    SurvivedMemorySize = e.SurvivedMemorySize,
                    TotalAllocatedMemorySize = e.TotalAllocatedMemorySize,
                    TotalProcessorTime = e.TotalProcessorTime
                })
            });

            callback.Invoke(resp);
        }

        private void HandleRequestPluginInitializeTelemetry(Action<string> callback)
        {
            var data = GetPluginInitializeTelemetryByReceiverId(ServicoReceiver.IntegraReceiverId);
            callback.Invoke(JsonConvert.SerializeObject(data));
        }

        private PluginInitializeTelemetryResponseVM GetPluginInitializeTelemetryByReceiverId(Guid receiverId)
        {
            // Shared converter for the min, max and history entries; a null model stays null, and
            // Duration is divided by 1000, so 1500 becomes 1.5.
            Func<PluginInitializeTelemetryModel, PluginInitializeTelemetryVM> toPluginTelemetryVm = e =>
                e == null ? null :
                    new PluginInitializeTelemetryVM
                    {
                        Plugin = e.Plugin,
                        Grouper = e.Grouper,
                        StartDateTime = e.StartDateTime,
                        Duration = (e.Duration / 1000.0D)
                    };

            var retval = new PluginInitializeTelemetryResponseVM
            {
                Name = _receiverProcessingRepository.GetReceiverName(receiverId),
                Since = _receiverProcessingRepository.GetStartDateTime(receiverId),
                InitializeCount = _receiverProcessingRepository.GetInitializeCount(receiverId),
                DurationMin = toPluginTelemetryVm(_receiverProcessingRepository.GetInitializeDurationMin(receiverId)),
                DurationMax = toPluginTelemetryVm(_receiverProcessingRepository.GetInitializeDurationMax(receiverId)),
                History = _receiverProcessingRepository.GetInitializeHistory(receiverId).Select(toPluginTelemetryVm)
            };

            return retval;
        }
    }
}
