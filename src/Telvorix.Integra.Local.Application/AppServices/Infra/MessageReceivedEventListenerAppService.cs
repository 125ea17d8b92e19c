/*
 * Turns domain notifications that messages for plugins arrived into throttled queue activations.
 * Every MessageToPluginReceived domain event adds its queue names to a shared concurrent bag right
 * away, while Rx Sample forwards at most one event per second. On each sample the bag is drained
 * into a set, the distinct queues are activated on the load balancer, and MessageToPluginReceived
 * is raised. Queue names from events that Sample drops are kept, because they were already
 * collected in the bag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Infra.Interfaces;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class MessageReceivedEventListenerAppService : IMessageReceivedEventListenerAppService
    {
        private readonly IIntegraQueueLoadBalance _integraQueueLoadBalancer;
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// Filled by the domain event handler and drained on each sample, so it carries queues
        /// across the events that sampling skips.
        /// </summary>
        private readonly ConcurrentBag<string> _queuesToActivateOnSample;
        private IDisposable _messageToPluginReceivedRemover;
        private bool _disposedValue;

        public event EventHandler MessageToPluginReceived;

        public MessageReceivedEventListenerAppService(IIntegraQueueLoadBalance integraQueueLoadBalancer, IIntegraLogger logger)
        {
            _integraQueueLoadBalancer = integraQueueLoadBalancer ?? throw new ArgumentNullException(nameof(integraQueueLoadBalancer));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _queuesToActivateOnSample = new ConcurrentBag<string>();
        }

        public void StartListening(CancellationToken cancellationToken)
        {
            StartMessageToPluginReceivedListener();
        }

        public void StopListening()
        {
            _messageToPluginReceivedRemover?.Dispose();
            _messageToPluginReceivedRemover = null;
        }

        /// <summary>
        /// Observable.Create calls subscribe when the pipeline is subscribed, and disposing the
        /// returned subscription disposes the handle that subscribe returned; errors in the stream
        /// are logged rather than thrown.
        /// </summary>
        private IDisposable AddSampleToEvent<TArgs>(Func<IObserver<TArgs>, IDisposable> subscribe, Action<TArgs> observer, TimeSpan interval)
        {
            void handleError(Exception ex){ _logger.Error(GetType().Name, ex); }

            return Observable.Create(subscribe)
                .Sample(interval)
                .Subscribe(observer, handleError);
        }

        private void StartMessageToPluginReceivedListener()
        {
            IDisposable onSubscribe(IObserver<MessageToPluginReceivedEventModel> sub) =>
                DomainEvents.MessageToPluginReceived.Register(args =>
                {
                    // Queues are recorded before OnNext, so the next sample picks them up even
                    // when this event is not the one that Sample forwards.
                    Parallel.ForEach(args.Queues, queue => _queuesToActivateOnSample.Add(queue));
                    sub.OnNext(args);
                });

            void onSample(MessageToPluginReceivedEventModel args)
            {
                var distQueues = new HashSet<string>();

                // Draining into a HashSet removes duplicates, so a queue reported by several
                // events within one interval is activated once.
                while (_queuesToActivateOnSample.TryTake(out var queue))
                    distQueues.Add(queue);

                // ActivateQueues is skipped when nothing was collected, but the event is still
                // raised on every sample.
                if (distQueues.Any())
                    _integraQueueLoadBalancer.ActivateQueues(distQueues);

                MessageToPluginReceived?.Invoke(this, EventArgs.Empty);
            }

            var interval = TimeSpan.FromMilliseconds(1000);
            _messageToPluginReceivedRemover = AddSampleToEvent<MessageToPluginReceivedEventModel>(onSubscribe, onSample, interval);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _messageToPluginReceivedRemover?.Dispose();
                }

                _disposedValue = true;
            }
        }
    }
}
