/*
 * Query input asking for one offer by Guid, with token options and the Adm endpoint.
 */
using System;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageOfferQueryModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri AdmEndpoint { get; set; }

        public Guid OfferGuid { get; set; }
    }
}
