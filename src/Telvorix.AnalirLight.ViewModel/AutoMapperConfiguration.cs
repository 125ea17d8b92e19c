/*
 * Registers the AutoMapper maps that convert declaration data between the data model Declaracao,
 * the contracts DeclaracaoArquivoDetail and DeclaracaoArquivoSincronizarDetail, and
 * DeclaracaoViewModel. Configure passes one configuration callback to the static Mapper, and the
 * three private helpers each add their maps to that same expression. Configure must therefore run
 * before any static Mapper.Map call that uses these types.
 */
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
            Mapper.Initialize(cfg =>
            {
            ConfigureDeclaracao(cfg);
            ConfigureDeclaracaoArquivoSincronizar(cfg);
            ConfigureDeclaracaoViewModel(cfg);
            });
        }

        private static void ConfigureDeclaracaoViewModel(IMapperConfigurationExpression cfg)
        {
            // The view model's DataSincronizar is filled from the most recent sync date,
            // UltimaDataSincronizar.
            cfg.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoViewModel>()
                .ForMember(d => d.DataSincronizar, o => { o.MapFrom(c => c.UltimaDataSincronizar); });

            // In the reverse direction DataSincronizar is written back as UltimaDataSincronizar,
            // while CriacaoPor, AtualizadoPor and PrimeiraDataSincronizar are ignored and keep
            // whatever value the destination already holds.
            cfg.CreateMap<DeclaracaoViewModel, DeclaracaoArquivoSincronizarDetail>()
                .ForMember(d => d.CriacaoPor, o => o.Ignore())
                .ForMember(d => d.AtualizadoPor, o => o.Ignore())
                .ForMember(d => d.UltimaDataSincronizar, o => { o.MapFrom(c => c.DataSincronizar); })
                .ForMember(d => d.PrimeiraDataSincronizar, o => o.Ignore());
        }

        private static void ConfigureDeclaracaoArquivoSincronizar(IMapperConfigurationExpression cfg)
        {
            // Ignored members are left out of AutoMapper's configuration check and are never
            // written by this map.
            cfg.CreateMap<DeclaracaoArquivoDetail, DeclaracaoArquivoSincronizarDetail>()
          .ForMember(d => d.UltimaDataSincronizar, o => o.Ignore())
                  .ForMember(d => d.PrimeiraDataSincronizar, o => o.Ignore())
           .ForMember(d => d.CriacaoPor, o => o.Ignore())
           .ForMember(d => d.AtualizadoPor, o => o.Ignore());

            cfg.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoArquivoDetail>()
      .ForMember(d => d.DataArquivoCriacao, o => o.Ignore())
           .ForMember(d => d.ArquivoNome, o => o.Ignore())
           .ForMember(d => d.LicenseNumeroCol, o => o.Ignore())
            .ForMember(d => d.Path, o => o.Ignore())
            .ForMember(d => d.DataArquivoAtualizacao, o => o.Ignore());

            cfg.CreateMap<DeclaracaoArquivoDetail, DeclaracaoArquivoSincronizarDetail>();

            cfg.CreateMap<DeclaracaoArquivoSincronizarDetail, DeclaracaoArquivoDetail>();
        }

        private static void ConfigureDeclaracao(IMapperConfigurationExpression cfg)
        {
            // ArquivoContent is ignored, so mapping a detail onto a Declaracao never sets the
            // stored content.
            cfg.CreateMap<DeclaracaoArquivoDetail, Declaracao>()
            .ForMember(d => d.ArquivoContent, o => o.Ignore());

            cfg.CreateMap<Declaracao, DeclaracaoArquivoDetail>();

        }
    }
}
