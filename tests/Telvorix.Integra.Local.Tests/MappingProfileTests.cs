/*
 * Checks the AutoMapper configuration resolved from the integrated container. View models must map
 * to the models the app services send, and enum values must map across differently named members,
 * such as PassadoRecente to LastDays. Maps used without a declaration must still produce results.
 */
using System;
using AutoMapper;
using Telvorix.Integra.Local.Application.Contracts.Enum;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Domain.Contracts.Enum;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Xunit;

namespace Telvorix.Integra.Local.Tests
{
    public class MappingProfileTests
    {
        /// <summary>
        /// Each test-class instance builds its own IntegraFixture, outside the shared CouchDB
        /// collection, only to obtain IMapper.
        /// </summary>
        private readonly IMapper _mapper = new IntegraFixture().Get<IMapper>();

        [Fact]
        public void ViewModelsMapToTheModelsTheAppServicesSend()
        {
            var offer = Guid.NewGuid();
            var sending = _mapper.Map<MessageAddForSendingModel>(new MessageAddForSendingVM { Offer = offer, Grouper = "g", Data = new byte[] { 1, 2 } });
            Assert.Equal(offer, sending.Offer);
            Assert.Equal("g", sending.Grouper);
            Assert.Equal(new byte[] { 1, 2 }, sending.Data);

            Assert.Equal(4, _mapper.Map<PurgeModel>(new PurgeVM { PurgeMessageDataBasesToKeepCount = 4 }).PurgeMessageDataBasesToKeepCount);
            // The member names differ between the two enums, so this checks the pairing the
            // profile actually produces.
            Assert.Equal(DateSelection.LastDays, _mapper.Map<DateSelection>(DateSelectionVM.PassadoRecente));
            Assert.Equal(DateSelection.Today, _mapper.Map<DateSelection>(DateSelectionVM.CurrentDay));
        }

        [Fact]
        public void MapsUsedWithoutADeclarationStillWork()
        {
            var vm = _mapper.Map<MessageVM>(new MessageModel { Result = new MessageResultModel { Success = true, Messages = new[] { "ok" } } });
            Assert.True(vm.Result.Success);
            Assert.Equal(new[] { "ok" }, vm.Result.Messages);

            var service = _mapper.Map<WindowsServiceStartResultVM>(new WindowsServiceStartResultModel { Installed = true, Running = true });
            // With Installed and Running both true, the view model must report OK.
            Assert.True(service.OK);
        }
    }
}
