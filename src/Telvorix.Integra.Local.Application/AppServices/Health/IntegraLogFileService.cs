/*
 * Turns a log-file upload view model into an IntegraLogFileUploadCommand and sends it on the
 * command bus. Upload rejects a null view model. It then copies the cancellation token, NumeroCol,
 * WebAdmEndpoint, JWT options and DiasPassados straight across. It converts FiltroUltimaAlteracao
 * to the domain DateSelection enum with AutoMapper and awaits the send.
 */
using AutoMapper;
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Health
{
    public class IntegraLogFileService : IIntegraLogFileService
    {
        private readonly IBusHandler _busHandler;
        private readonly IMapper _mapper;

        public IntegraLogFileService(IBusHandler busHandler, IMapper mapper)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Upload(IntegraLogFileUploadVM vm)
        {
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }
            // The cancellation token from the view model is passed into the command rather than
            // used here, so cancelling depends on the command handler.
            var windowsServiceStartRequest = new IntegraLogFileUploadCommand()
            {
                CancellationToken = vm.CancellationToken,
                NumeroCol = vm.NumeroCol,
                WebAdmEndpoint = vm.WebAdmEndpoint,
                JwtTokenOptions = vm.JwtTokenOptions,
                FiltroUltimaAlteracao = this._mapper.Map<Telvorix.Integra.Local.Domain.Contracts.Enum.DateSelection>(vm.FiltroUltimaAlteracao),
                DiasPassados = vm.DiasPassados
            };

            await this._busHandler.SendCommand<IntegraLogFileUploadCommand>(windowsServiceStartRequest).ConfigureAwait(false);
        }
    }
}
