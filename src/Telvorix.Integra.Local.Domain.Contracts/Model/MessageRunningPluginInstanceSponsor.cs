using System;
using System.Runtime.Remoting.Lifetime;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{

    // This is the implementation of the ISponsor interface created by a client.
    public class MessageRunningPluginInstanceSponsor : MarshalByRefObject, ISponsor
    {
        private readonly TimeSpan _leaseTime;

        public MessageRunningPluginInstanceSponsor(TimeSpan leaseTime)
        {
            _leaseTime = leaseTime;
        }

        /// <summary>
        /// A null lease gives this sponsor an unlimited lifetime, so it stays reachable for as long
        /// as the lease calls it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        // When the lease's initial lease time and renewal time has expired,
        // the lease manager asks its sponsor if it wants to renew the lease.
        #region ISponsor Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags =
                                System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public TimeSpan Renewal(ILease lease)
        {
            // Always renews by the same span, so the lease lives as long as this sponsor stays
            // registered.
            return _leaseTime;
        }

        #endregion
    }
}
