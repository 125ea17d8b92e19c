/*
 * Carries what the log upload handler needs: a cancellation token, the admin web endpoint, the JWT
 * options, NumeroCol, and the DateSelection filter with the optional DiasPassados. IsValid passes
 * an empty ValidationResult and adds no rules of its own.
 */
using System;
using System.Threading;
using FluentValidation.Results;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.Enum;

namespace Telvorix.Integra.Local.Domain.Health.Command
{
    public class IntegraLogFileUploadCommand : Telvorix.Core.Domain.Messages.Command
    {
        public CancellationToken CancellationToken { get; set; }

        public string NumeroCol { get; set; }

        public Uri WebAdmEndpoint { get; set; }

        public JwtTokenOptions JwtTokenOptions { get; set; }

        public DateSelection FiltroUltimaAlteracao { get; set; }

        public int? DiasPassados { get; set; }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
