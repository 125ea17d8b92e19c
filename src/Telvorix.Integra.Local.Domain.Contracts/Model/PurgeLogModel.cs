/*
 * Log entry for a purge listing database names; Key defaults to purge but stays settable.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class PurgeLogModel :
        IntegraLogModel
    {
        public override string Key { get; set; } = "purge";

        public IEnumerable<string> Databases { get; set; }
    }
}
