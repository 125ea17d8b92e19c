/*
 * Adds Versao and Endpoint strings to BaseEntity, and neither is parsed or checked.
 */
using Telvorix.AnalirLight.Contracts.Core;

namespace Telvorix.AnalirLight.Data.Models
{
    public class VersaoInstalada : BaseEntity
    {
        public string Versao { get; set; }
        public string Endpoint { get; set; }
    }
}
