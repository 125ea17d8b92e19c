/*
 * Carries pulled messages for one NumeroCol value together with the NumeroCol they were pulled
 * under.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageAddPullingModel
    {
        public string NumeroCol { get; set; }

        public string PulledNumeroCol { get; set; }

        public IEnumerable<MessageModel> PulledMessages { get; set; }
    }
}
