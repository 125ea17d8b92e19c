/*
 * AutoMapper profile that registers a one-way map from the EmpresaIntegracao entity to its view
 * model, matching members by name.
 */
using AutoMapper;
using Belvevik.OnPremises.EContador.Application.Contracts.ViewModels;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;

namespace Belvevik.OnPremises.EContador.Application.Contracts.Mapper
{
    public class DomainToViewModelMappingProfile : Profile
    {
        public DomainToViewModelMappingProfile()
        {
            CreateMap<EmpresaIntegracao, EmpresaIntegracaoViewModel>();            
        }
    }
}
