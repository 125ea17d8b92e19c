/*
 * Uploads log files in two awaited steps. It first asks the SAS token repository for a container
 * address, using the admin endpoint and JWT options, then hands that address with the command's
 * filters to the log file repository. The same cancellation token, endpoint and JWT options go to
 * both calls. An exception from GetSasToken ends the handler before any upload starts.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Domain.Health.Handler
{
    /// <summary>
    /// Envia os arquivos de log ao blob, pelo endereço SAS que a web de administração fornece.
    /// </summary>
    public class IntegraLogFileUploadHandler : CommandHandler<IntegraLogFileUploadCommand>
    {
        private readonly ISasTokenRepository _sasTokenRepository;
        private readonly IIntegraLogFileRepository _integraLogFileRepository;

        public IntegraLogFileUploadHandler(IBusHandler bus, ISasTokenRepository sasTokenRepository, IIntegraLogFileRepository integraLogFileRepository)
            : base(bus)
        {
            _sasTokenRepository = sasTokenRepository ?? throw new ArgumentNullException(nameof(sasTokenRepository));
            _integraLogFileRepository = integraLogFileRepository ?? throw new ArgumentNullException(nameof(integraLogFileRepository));
        }

        public override async Task Handle(IntegraLogFileUploadCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var containerUri = await _sasTokenRepository.GetSasToken(new SasTokenModel
            {
                CancellationToken = message.CancellationToken,
                WebAdmEndpoint = message.WebAdmEndpoint,
                JwtTokenOptions = message.JwtTokenOptions
            }).ConfigureAwait(false);

            // FiltroUltimaAlteracao and DiasPassados are forwarded as given, and DiasPassados may
            // be null.
            await _integraLogFileRepository.Upload(new LogFileUploadModel
            {
                CancellationToken = message.CancellationToken,
                NumeroCol = message.NumeroCol,
                WebAdmEndpoint = message.WebAdmEndpoint,
                JwtTokenOptions = message.JwtTokenOptions,
                FiltroUltimaAlteracao = message.FiltroUltimaAlteracao,
                DiasPassados = message.DiasPassados,
                ContainerUri = containerUri
            }).ConfigureAwait(false);
        }
    }
}
