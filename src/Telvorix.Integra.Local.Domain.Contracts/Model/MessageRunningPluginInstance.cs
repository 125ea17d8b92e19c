/*
 * Wraps one remoted plugin handler with its metadata, keeping the handler's remoting lease alive
 * through a sponsor and counting uses like MessageRunningPluginAppDomain. FinalizePlugin runs the
 * handler's Finalize at most once, and Dispose finalizes, then detaches the sponsor and
 * disconnects the metadata from remoting.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

using Telvorix.Integra.Local.Receiver.Plugin;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageRunningPluginInstance : IDisposable
    {
        private readonly ILease _lease;

        private readonly object _setIdleLock = new object();

        private bool _disposedValue;

        private int _useCount;

        private ISponsor _sponsor;

        public MessageRunningPluginInstance(ReceiverActionPluginPayloadMetadata metadata, ReceiverActionPluginHandler instance)
        {
            Metadata = metadata;
            Instance = instance ?? throw new ArgumentNullException(nameof(instance));

            IdleSince = null;

            // The handler's lifetime service must return an ILease; a sponsor renewing for the
            // lease's initial time is then registered, so the lease keeps being renewed until
            // Dispose unregisters it.
            _lease = (ILease)instance.InitializeLifetimeService();
            _sponsor = new MessageRunningPluginInstanceSponsor(_lease.InitialLeaseTime);


            _lease.Register(_sponsor);
        }

        public ReceiverActionPluginPayloadMetadata Metadata { get; private set; }

        public bool IsIdle => IdleSince.HasValue;

        public DateTime LastIdleDateTime { get; private set; }

        /// <summary>
        /// Settable by callers, unlike the other state flags.
        /// </summary>
        public bool IsInitialized { get; set; }

        public bool IsFinalized { get; private set; }

        public DateTime? IdleSince { get; private set; }

        public double IdleMinutes => IsIdle ? (DateTime.UtcNow.Subtract(IdleSince.Value)).TotalMinutes : 0;

        public ReceiverActionPluginHandler Instance { get; private set; }

        public void FinalizePlugin()
        {
            if (this.IsFinalized == false)
            {
                // Set before the call, so a throwing Finalize is never retried; its exceptions are
                // swallowed.
                this.IsFinalized = true;

                // PRECISA FINALIZAR A INSTANCIA

                try
                {
                    this.Instance.Finalize(Metadata);
                }
                catch (Exception)
                {
                    // NO-OP
                }
            }
        }

        public void SetIdle(bool idle)
        {
            lock (_setIdleLock)
            {
                if (idle == true)
                {
                    LastIdleDateTime = DateTime.Now;
                }

                _useCount += idle == true ? -1 : 1;

                // Same counting as MessageRunningPluginAppDomain, without a usage total: IdleSince
                // is set only when the count returns to exactly zero.
                IdleSince = _useCount == 0 ? DateTime.UtcNow : (DateTime?)null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing == true)
                {
                    // Finalize runs first because it receives Metadata, which is disconnected and
                    // cleared below.
                    FinalizePlugin();

                    // Disconnect the server from the client.
                    _lease.Unregister(_sponsor);
                    RemotingServices.Disconnect((MarshalByRefObject)_sponsor);
                    _sponsor = null;

                    RemotingServices.Disconnect(Metadata);
                    Metadata = null;
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
