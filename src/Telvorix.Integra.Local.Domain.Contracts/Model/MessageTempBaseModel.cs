/*
 * Shared fields of temporary records; ContentType tells subclasses apart, with batch and result as
 * the values the subclasses set.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public abstract class MessageTempBaseModel
    {
        public Guid Id { get; set; }

        public string ContentType { get; set; }

        public DateTime DateTime { get; set; }

        public Guid GuidCurrentSession { get; set; }

        public int RetryCount { get; set; }
    }
}
