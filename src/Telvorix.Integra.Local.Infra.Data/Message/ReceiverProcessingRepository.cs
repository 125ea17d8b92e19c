using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Enum;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    /// <summary>
    /// Monitoria do recebimento das mensagens do integra
    /// </summary>
    public class ReceiverProcessingRepository : IReceiverProcessingRepository
    {
        private readonly IDateTimeRepository _dateTimeRepository;
        /// <summary>
        /// One tracker per receiver id; entries are never removed, and the first registration for
        /// an id wins.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IMessageProcessingData> _receiversProcessing = new ConcurrentDictionary<Guid, IMessageProcessingData>();

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="dateTimeRepository">Repositório de data/hora atual</param>
        public ReceiverProcessingRepository(IDateTimeRepository dateTimeRepository, IIntegraLogger logger)
        {
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));

            // Only the receiver process gets its built-in entry; in any other process the map
            // stays empty until RegisterReceiver is called.
            var currentProcessName = Process.GetCurrentProcess().ProcessName;
            var receiverProcessName = "Telvorix.Integra.Local.Receiver";

            logger.Debug(GetType().Name, $"Processo atual: {currentProcessName}.");
            logger.Debug(GetType().Name, $"Processo do Integra Receiver: {receiverProcessName}.");

            // Case-insensitive comparison, so "telvorix.integra.local.receiver" also matches.
            if (currentProcessName.ToUpperInvariant() == receiverProcessName.ToUpperInvariant())
            {
                _receiversProcessing.TryAdd(ServicoReceiver.IntegraReceiverId, new MessageProcessingData(dateTimeRepository, ServicoReceiver.IntegraReceiverId, ServicoReceiver.IntegraReceiverName));
                logger.Debug(GetType().Name, $"Processo do Integra Receiver foi adicionado na telemetria.");
            }
            else
            {
                logger.Debug(GetType().Name, $"Processo do Integra Receiver não foi adionado na telemetria.");
            }
        }

        /// <summary>
        /// Inicializa o monitoramento de recebimento de mensagem em um receiver
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        public void RegisterReceiver(Guid receiverId, string receiverName)
        {
            // TryAdd keeps an existing tracker; registering the same id again with another name
            // neither replaces nor renames it.
            _receiversProcessing.TryAdd(receiverId, new MessageProcessingData(_dateTimeRepository, receiverId, receiverName));
        }

        /// <summary>
        /// Obtém os identificadores dos receivers
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Guid> GetReceiversProcessing()
        {
            // Copied to an array so callers get a snapshot unaffected by later registrations.
            return _receiversProcessing.Select(r => r.Value.ReceiverId).ToArray();
        }

        /// <summary>
        /// Obtém o nome do receiver
        /// </summary>
        /// <param name="receiverId"></param>
        /// <returns></returns>
        public string GetReceiverName(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.ReceiverName;
            }

            // Unknown ids give string.Empty, not null.
            return string.Empty;
        }

        /// <summary>
        ///  Registra a duração de inicialização do proveder.
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <param name="plugin">Nome do provedor.</param>
        /// <param name="grouper">Agrupador (mesmo plugin com parametros/comportamentos diferentes).</param>
        /// <param name="startDateTime">Data hora do inicio.</param>
        public void LogInitializeDuration(Guid receiverId, string plugin, string grouper, DateTime startDateTime)
        {
            // Calls for an unregistered receiver are silently ignored, as are Start and Finish.
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                processing.LogInitializeDuration(plugin, grouper, startDateTime);
            }
        }

        /// <summary>
        /// Inicializa o monitoramento de recebimento de mensagem em um receiver
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <param name="model">Modelo de mensagem</param>
        /// <param name="threadsMax">Número máximo de threads</param>
        public void Start(Guid receiverId, MessageModel model, int threadsMax)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                processing.Start(model, threadsMax);
            }
        }

        /// <summary>
        /// Inicializa o monitoramento de recebimento de mensagem em um receiver
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <param name="model">Modelo de mensagem</param>
        /// <param name="threadsMax">Número máximo de threads</param>
        public void Start(Guid receiverId, MessageProcessingModel model, int threadsMax)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                processing.Start(model, threadsMax);
            }
        }

        /// <summary>
        /// Finaliza o monitoramento de recebimento de mensagem em um receiver
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <param name="messageId">Identificador da mensagem</param>
        public void Finish(Guid receiverId, Guid messageId, bool success, IEnumerable<string> messages)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                processing.Finish(messageId, success, messages);
            }
        }

        /// <summary>
        /// Obtém a data hora de início de processamento com base na mensagem mais antiga
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <returns></returns>
        public DateTime GetStartDateTime(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetStartDateTime();
            }

            // default(DateTime), i.e. DateTime.MinValue, stands for an unknown receiver.
            return default;
        }

        /// <summary>
        /// Obtém a thread máxima utilizada no momento da execução da operação
        /// </summary>
        public int GetThreadsMax(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetThreadsMax();
            }

            // 0 for an unknown receiver, indistinguishable from a registered one reporting 0.
            return 0;
        }

        /// <summary>
        /// Obtém a quantidade de mensagens processando
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <returns></returns>
        public long GetProcessingCount(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetProcessingCount();
            }

            return 0;
        }

        /// <summary>
        /// Obtém a quantidade de mensagens inicializando
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        /// <returns></returns>
        public long GetInitializeCount(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetInitializeCount();
            }

            return 0;
        }

        /// <summary>
        /// Obtém as mensagens em processamento
        /// </summary>
        public IEnumerable<MessageProcessingModel> GetAll(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetAll();
            }

            // Unknown receivers give an empty sequence, never null.
            return Enumerable.Empty<MessageProcessingModel>();
        }

        /// <summary>
        /// Obtém o histórico de processamento de mensagem
        /// </summary>
        /// <param name="receiverId">Identificador do receiver</param>
        public IEnumerable<MessageProcessingModel> GetHistory(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetHistory();
            }

            return Enumerable.Empty<MessageProcessingModel>();
        }

        /// <summary>
        /// Obtém quota de tomp de entrega de mensagem até o provedor (min)
        /// </summary>
        public PluginInitializeTelemetryModel GetInitializeDurationMin(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetInitializeDurationMin();
            }

            // Unlike the sequence getters, an unknown receiver gives null here.
            return null;
        }

        /// <summary>
        /// Obtém quota de tomp de entrega de mensagem até o provedor (max)
        /// </summary>
        public PluginInitializeTelemetryModel GetInitializeDurationMax(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetInitializeDurationMax();
            }

            return null;
        }

        /// <summary>
        /// Obtém histórico de monitoria de quota de tomp de entrega de mensagem até o provedor.
        /// </summary>
        public IEnumerable<PluginInitializeTelemetryModel> GetInitializeHistory(Guid receiverId)
        {
            if (_receiversProcessing.TryGetValue(receiverId, out IMessageProcessingData processing))
            {
                return processing.GetInitializeHistory();
            }

            return Enumerable.Empty<PluginInitializeTelemetryModel>();
        }
    }
}
