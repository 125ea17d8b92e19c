/*
 * Cached system name; Id is system: plus the System Guid, so each System Guid yields one Id.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class SystemModel :
        IntegraCacheModel
    {
        public override string Id => $"system:{System}";

        public Guid System { get; set; }

        public string Name { get; set; }
    }
}
