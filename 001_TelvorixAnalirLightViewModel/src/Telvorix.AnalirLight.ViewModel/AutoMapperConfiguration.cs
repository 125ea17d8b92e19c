using AutoMapper;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Data.Models;

namespace Telvorix.AnalirLight.ViewModel
{
    public class AutoMapperConfiguration
    {
        public static void Configure()
        {
            ConfigureDeclaracao();
            ConfigureDeclaracaoArquivoSincronizar();
            ConfigureDeclaracaoViewModel();
        }

        private static void ConfigureDeclaracaoViewModel()
        {
            Mapper.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoViewModel>()
                .ForMember(d => d.DataSincronizar, o => { o.MapFrom(c => c.UltimaDataSincronizar); });

            Mapper.CreateMap<DeclaracaoViewModel, DeclaracaoArquivoSincronizarDetail>()
                .ForMember(d => d.CriacaoPor, o => o.Ignore())
                .ForMember(d => d.AtualizadoPor, o => o.Ignore())
                .ForMember(d => d.UltimaDataSincronizar, o => { o.MapFrom(c => c.DataSincronizar); })
                .ForMember(d => d.PrimeiraDataSincronizar, o => o.Ignore());
        }

        private static void ConfigureDeclaracaoArquivoSincronizar()
        {
            Mapper.CreateMap<DeclaracaoArquivoDetail, DeclaracaoArquivoSincronizarDetail>()
          .ForMember(d => d.UltimaDataSincronizar, o => o.Ignore())
                  .ForMember(d => d.PrimeiraDataSincronizar, o => o.Ignore())
           .ForMember(d => d.CriacaoPor, o => o.Ignore())
           .ForMember(d => d.AtualizadoPor, o => o.Ignore());

            Mapper.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoArquivoDetail>()
      .ForMember(d => d.DataArquivoCriacao, o => o.Ignore())
           .ForMember(d => d.ArquivoNome, o => o.Ignore())
           .ForMember(d => d.LicenseNumeroCol, o => o.Ignore())
            .ForMember(d => d.Path, o => o.Ignore())
            .ForMember(d => d.DataArquivoAtualizacao, o => o.Ignore());

            Mapper.CreateMap<DeclaracaoArquivoDetail, DeclaracaoArquivoSincronizarDetail>();

            Mapper.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoArquivoDetail>();
        }

        private static void ConfigureDeclaracao()
        {
            Mapper.CreateMap<DeclaracaoArquivoDetail, Declaracao>()
            .ForMember(d => d.ArquivoContent, o => o.Ignore());

            Mapper.CreateMap<Declaracao, DeclaracaoArquivoDetail>();

        }
    }
}
