using System;
using System.Threading;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    /// <summary>
    /// A default CancellationToken cannot be cancelled, so set it to allow stopping.
    /// </summary>
    public class MessageSendDequeueVM
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri Endpoint { get; set; }

        public Uri AdmEndpoint { get; set; }

        public string NumeroCol { get; set; }

        /// <summary>
        /// BatchMaxBytes and BatchMaxItems are separate caps, each an int.
        /// </summary>
        public int BatchMaxBytes { get; set; }

        public int BatchMaxItems { get; set; }

        /// <summary>
        /// Um token que pode ser utilizado para parar a query
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }
}
