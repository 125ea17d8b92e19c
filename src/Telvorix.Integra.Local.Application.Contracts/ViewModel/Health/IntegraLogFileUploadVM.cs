/*
 * Carries the settings for a log file upload request: the NumeroCol value, the target Uri, JWT
 * token options and a cancellation token. It also holds a last-change filter with an optional day
 * count in DiasPassados.
 */
using Telvorix.Integra.Local.Application.Contracts.Enum;
using System;
using System.Threading;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Health
{
    using Telvorix.Core.Domain.Models;

    public class IntegraLogFileUploadVM
    {
        public CancellationToken CancellationToken { get; set; }
        public string NumeroCol { get; set; }
        public Uri WebAdmEndpoint { get; set; }
        public JwtTokenOptions JwtTokenOptions { get; set; }
        public DateSelectionVM FiltroUltimaAlteracao { get; set; }
        public int? DiasPassados { get; set; }
    }
}
