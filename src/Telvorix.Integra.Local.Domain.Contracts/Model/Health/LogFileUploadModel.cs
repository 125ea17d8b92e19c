/*
 * Input for a log file upload: a cancellation token, the NumeroCol value, the web Adm endpoint,
 * JWT options, a target container Uri, and a date filter with an optional day count.
 */
using System.Threading;

using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.Enum;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.Health
{
    public class LogFileUploadModel
    {
        public CancellationToken CancellationToken { get; set; }

        public string NumeroCol { get; set; }

        public System.Uri WebAdmEndpoint { get; set; }

        public JwtTokenOptions JwtTokenOptions { get; set; }

        public DateSelection FiltroUltimaAlteracao { get; set; }

        public int? DiasPassados { get; set; }

        public System.Uri ContainerUri { get; set; }
    }
}
