/*
 * Registers AutoMapper maps from domain models to view models, in that direction only; each map
 * copies members matched by AutoMapper's naming conventions. The application services use them to
 * turn bus replies such as LoginInfoModel and LoginParametersModel into the view models they
 * return.
 */
using AutoMapper;
using Health = Telvorix.Integra.Local.Domain.Contracts.Model.Health;

namespace Telvorix.Integra.Local.Application.Mapper
{
    public class DomainToViewModelMappingProfile : Profile
    {
        /// <summary>
        /// The opposite directions are registered in ViewModelToDomainMappingProfile. A source and
        /// destination pair absent from both lists makes the matching Map call throw at run time.
        /// </summary>
        public DomainToViewModelMappingProfile()
        {
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.MessageModel, Contracts.ViewModel.MessageVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.MessageRetryModel, Contracts.ViewModel.MessageRetryVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.MessageAddForSendingModel, Contracts.ViewModel.MessageAddForSendingVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.LoginInfoModel, Contracts.ViewModel.LoginInfoVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.LoginModel, Contracts.ViewModel.LoginVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.LogoutModel, Contracts.ViewModel.LogoutVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.LoginParametersModel, Contracts.ViewModel.LoginParametersVM>();
            CreateMap<Health.WindowsServiceStartResultModel, Contracts.ViewModel.Health.WindowsServiceStartResultVM>();
            CreateMap<Telvorix.Integra.Local.Domain.Contracts.Model.MessageProcessingModel, Contracts.ViewModel.MessageProcessingVM>();
        }
    }
}
