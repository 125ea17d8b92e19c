/*
 * Registers AutoMapper maps from view models to domain models, used on the input side before
 * commands are sent, such as LoginVM to LoginModel and LogoutVM to LogoutModel in LoginAppService.
 */
using AutoMapper;
using Health = Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;

namespace Telvorix.Integra.Local.Application.Mapper
{
    using Domain = Telvorix.Integra.Local.Domain.Contracts;
    public class ViewModelToDomainMappingProfile : Profile
    {
        /// <summary>
        /// Pairs with different type names, such as MessageProcessingStartVM to
        /// MessageProcessingModel, are mapped here too. Members still match by name, so a property
        /// renamed on one side is left at its default unless configuration validation is run.
        /// </summary>
        public ViewModelToDomainMappingProfile()
        {
            CreateMap<Contracts.ViewModel.MessageVM, Domain.Model.MessageModel>();
            CreateMap<Contracts.ViewModel.MessageRetryVM, Domain.Model.MessageRetryModel>();
            CreateMap<Contracts.ViewModel.MessageAddForSendingVM, Domain.Model.MessageAddForSendingModel>();
            CreateMap<Contracts.ViewModel.LoginInfoVM, Domain.Model.LoginInfoModel>();
            CreateMap<Contracts.ViewModel.LoginVM, Domain.Model.LoginModel>();
            CreateMap<Contracts.ViewModel.LogoutVM, Domain.Model.LogoutModel>();
            CreateMap<Contracts.ViewModel.LoginParametersVM, Domain.Model.LoginParametersModel>();
            CreateMap<Health.PurgeVM, Domain.Model.Health.PurgeModel>();
            CreateMap<Contracts.Enum.DateSelectionVM, Domain.Enum.DateSelection>();
            CreateMap<Contracts.ViewModel.MessageProcessingStartVM, Domain.Model.MessageProcessingModel>();
        }
    }
}
