/*
 * Collects runtime telemetry for one message receiver: messages currently being processed, the
 * most recent finished ones, plugin initialization timings with their shortest and longest, and
 * running counters. A message enters through Start, which stores it by id, and leaves through
 * Finish, which stamps end time and outcome and moves it into a short history queue.
 * LogInitializeDuration computes a duration from a caller-supplied start time and the repository
 * clock and feeds the initialization history and the min/max pair. Counters are updated with
 * Interlocked, the collections are concurrent types, and the min/max pair is updated under its own
 * lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    public class MessageProcessingData : IMessageProcessingData
    {
        #region Constantes e variáveis

        /// <summary>
        /// Both history queues are trimmed toward this many entries, dropping the oldest first.
        /// </summary>
        private const int HistoryMaxSize = 10;
        private readonly Guid _receiverId;
        private readonly string _receiverName;
        /// <summary>
        /// Taken once from the repository clock at construction; GetStartDateTime returns it
        /// unchanged.
        /// </summary>
        private readonly DateTime _startDateTime;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly ConcurrentDictionary<Guid, MessageProcessingModel> _processings = new ConcurrentDictionary<Guid, MessageProcessingModel>();
        private readonly ConcurrentQueue<MessageProcessingModel> _history = new ConcurrentQueue<MessageProcessingModel>();
        private readonly ConcurrentQueue<PluginInitializeTelemetryModel> _initializeHistory = new ConcurrentQueue<PluginInitializeTelemetryModel>();
        /// <summary>
        /// Counts every Start call, including one whose id was already in flight; Finish never
        /// decrements it.
        /// </summary>
        private long _processingCount;
        private long _initializeCount;
        private PluginInitializeTelemetryModel _initializeTelemetryDurationMin;
        private PluginInitializeTelemetryModel _initializeTelemetryDurationMax;
        private readonly object _initializeTelemetryDurationLock = new object();
        /// <summary>
        /// Holds the value passed to the most recent Start call.
        /// </summary>
        private int _threadsMax;

        #endregion

        #region Construtores

        public MessageProcessingData(
            IDateTimeRepository dateTimeRepository,
            Guid receiverId,
            string receiverName)
        {
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _startDateTime = _dateTimeRepository.GetNow();
            _receiverId = receiverId;
            _receiverName = receiverName;
        }

        #endregion

        #region IMessageProcessingData

        public Guid ReceiverId => _receiverId;

        public string ReceiverName => _receiverName;

        public void LogInitializeDuration(string plugin, string grouper, DateTime startDateTime)
        {
            var endDateTime = _dateTimeRepository.GetNow();

            var item = new PluginInitializeTelemetryModel()
            {
                Plugin = plugin,
                Grouper = grouper,
                StartDateTime = startDateTime,
                Duration = endDateTime.Subtract(startDateTime).TotalMilliseconds
            };

            AddToHistory(_initializeHistory, item);
            LogInitializeDurationMinMax(item);
            Interlocked.Increment(ref _initializeCount);
        }

        public void Start(MessageModel model, int threadsMax)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // EndDateTime, Success and Messages stay null until Finish fills them in.
            var item = new MessageProcessingModel()
            {
                StartDateTime = _dateTimeRepository.GetNow(),
                EndDateTime = null,
                DataSize = model.Data?.Length ?? 0,
                Id = model.Id,
                Protocol = model.Protocol,
                SourceSystemName = model.SourceSystemName,
                SystemName = model.SystemName,
                Grouper = model.Grouper,
                Properties = model.Properties,
                Success = null,
                Messages = null
            };

            Start(item, threadsMax);
        }

        public void Start(MessageProcessingModel model, int threadsMax)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // TryAdd keeps the first model stored for a duplicate id and ignores the new one.
            _processings.TryAdd(model.Id, model);
            Interlocked.Increment(ref _processingCount);
            // Exchange overwrites, so the reported maximum is the last value passed, not the
            // largest seen.
            Interlocked.Exchange(ref _threadsMax, threadsMax);
        }

        public void Finish(Guid messageId, bool success, IEnumerable<string> messages)
        {
            // An id that was never started, or was already finished, finds nothing and is ignored,
            // so finishing twice records one history entry.
            _processings.TryRemove(messageId, out var value);

            if (value != null)
            {
                value.EndDateTime = _dateTimeRepository.GetNow();
                value.Success = success;
                value.Messages = messages;

                AddToHistory(_history, value);
            }
        }

        public DateTime GetStartDateTime()
        {
            return _startDateTime;
        }

        public long GetProcessingCount()
        {
            return Interlocked.Read(ref _processingCount);
        }

        public long GetInitializeCount()
        {
            return Interlocked.Read(ref _initializeCount);
        }

        public int GetThreadsMax()
        {
            return _threadsMax;
        }

        public IEnumerable<MessageProcessingModel> GetAll()
        {
            // Values is a snapshot of the in-flight models, but the models are the same objects
            // Finish later mutates.
            return _processings.Values;
        }

        public IEnumerable<MessageProcessingModel> GetHistory()
        {
            // ToArray returns a copy ordered oldest first.
            return _history.ToArray();
        }

        public PluginInitializeTelemetryModel GetInitializeDurationMin()
        {
            return _initializeTelemetryDurationMin;
        }

        public PluginInitializeTelemetryModel GetInitializeDurationMax()
        {
            return _initializeTelemetryDurationMax;
        }

        public IEnumerable<PluginInitializeTelemetryModel> GetInitializeHistory()
        {
            return _initializeHistory.ToArray();
        }

        #endregion

        #region Métodos privados

        private void AddToHistory<T>(
            ConcurrentQueue<T> queue,
            T model)
        {
            queue.Enqueue(model);

            // Each add removes at most one item; with a single writer the eleventh add drops the
            // first item and the queue stays at ten.
            if (queue.Count > HistoryMaxSize)
            {
                queue.TryDequeue(out _);
            }
        }

        private void LogInitializeDurationMinMax(
            PluginInitializeTelemetryModel telemetry)
        {
            // The unlocked check skips the lock for durations inside the current range; the
            // conditions are repeated under the lock because another thread may have moved a bound
            // in between.
            if (_initializeTelemetryDurationMax == null 
                || _initializeTelemetryDurationMin == null
                || telemetry.Duration > _initializeTelemetryDurationMax.Duration
                || telemetry.Duration < _initializeTelemetryDurationMin.Duration)
            {
                lock (_initializeTelemetryDurationLock)
                {
                    // The first telemetry sets both bounds. Example: durations 300, 100, 500 leave
                    // min 100 and max 500, and a later 200 changes neither and takes no lock.
                    if (_initializeTelemetryDurationMax == null || telemetry.Duration > _initializeTelemetryDurationMax.Duration)
                    {
                        _initializeTelemetryDurationMax = telemetry;
                    }

                    if (_initializeTelemetryDurationMin == null || telemetry.Duration < _initializeTelemetryDurationMin.Duration)
                    {
                        _initializeTelemetryDurationMin = telemetry;
                    }
                }
            }
        }

        #endregion
    }
}
