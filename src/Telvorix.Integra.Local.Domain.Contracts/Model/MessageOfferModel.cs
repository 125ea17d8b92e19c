/*
 * Cached offer details; Id is offer: followed by the Offer Guid, so two instances with the same
 * Offer share an Id.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageOfferModel :
        IntegraCacheModel
    {
        public override string Id => $"offer:{Offer}";

        public Guid Offer { get; set; }

        public Guid SourceSystem { get; set; }

        public string SourceSystemName { get; set; }

        public Guid MessageType { get; set; }

        public string MessageTypeName { get; set; }
    }
}
