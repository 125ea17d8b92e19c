/*
 * Registers domain-level services on the injector: logging, an AutoMapper mapper, validators,
 * authentication, configuration cryptography, request builders for each integration kind, and
 * several repositories and API communication classes. An AutoMapper configuration is built once
 * from two mapping profiles and captured by a factory that the injector calls to produce IMapper.
 * Like the other Add extensions, it passes a null injector through unchanged and returns the same
 * injector so calls can chain.
 */
using AutoMapper;
using FluentValidation;
using Keycloak;
using Keycloak.Impl;
using Belvevik.OnPremises.EContador.Application.Contracts.Mapper;
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography;
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Validations;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.ArquivoBase64;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoContrato;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoDocumento;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoEmpresa;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoFuncionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoUsuario;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Utilidades;
using Belvevik.OnPremises.EContador.Domain.Contracts.Services;
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations;
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Resources.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Resources.ArquivoBase64;
using Belvevik.OnPremises.EContador.Domain.Resources.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoContrato;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoDocumento;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoEmpresa;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoFuncionarios;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoUsuario;
using Belvevik.OnPremises.EContador.Domain.Resources.Utilidades;
using Belvevik.OnPremises.EContador.Domain.Services;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Documentos;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.DocumentosRepository;
using Belvevik.OnPremises.EContador.Infra.Logger;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions
{
    public static class DomainExtensions
    {
        /// <summary>
        /// Adds the domain registrations and returns the injector it was given, so it fits into the
        /// same chain as AddApplication and AddRepository.
        /// </summary>
        public static CoreInjector AddDomain(this CoreInjector coreInjector)
        {
            // Null goes back to the caller before the mapper configuration is built or any
            // Register call is reached.
            if (coreInjector == null)
            {
                return coreInjector;
            }

            // Built once per AddDomain call and shared by every mapper the factory below creates,
            // because the lambda closes over this one instance.
            var mappingConfig = new MapperConfiguration(cfg =>
            {
                // Both profiles go into the same configuration, so a single IMapper serves the
                // maps declared in either of them.
                cfg.AddProfile(new DomainToViewModelMappingProfile());
                cfg.AddProfile(new ViewModelToDomainMappingProfile());
            });

            // IMapper is the only registration here made with a factory delegate: each time the
            // injector invokes it, CreateMapper builds a mapper from the shared configuration, and
            // how often that happens depends on the lifestyle CoreInjector applies. The two
            // FluentValidation validators are registered against closed generic IValidator<T>
            // types, so a request for IValidator<IntegracaoFerias> or
            // IValidator<IntegracaoNotificacaoDeRescisao> gets the matching class. Several
            // repository contracts here are bound to API communication classes rather than
            // Pervasive repositories.
            return coreInjector
                .Register<ILogging, Logging>()
                .Register<IMapper>(() => mappingConfig.CreateMapper())
                .Register<IValidatorHandler, ValidatorHandler>()
                .Register<IAuthenticator, Authenticator>()
                .Register<IConfigurationCryptography, ConfigurationCryptography>()
                .Register<IRetornoIntegracao, RetornoIntegracao>()
                .Register<IArquivoBase64, ArquivoBase64>()
                .Register<IDocumentoRequest, DocumentoRequest>()
                .Register<IUtilidadesDiversas, UtilidadesDiversas>()
                .Register<IApiContasRepository, ContasTokenCommunication>()
                .Register<IIntegracaoUsuarioRepository, IntegracaoUsuarioRepository>()
                .Register<ILogIntegracaoRepository, LogIntegracaoRepository>()
                .Register<IClientConfigRepository, ClienteConfigRepository>()
                .Register<IProempConfigRepository, ProempConfigRepository>()
                .Register<IIntegracaoDocumentosRepository, IntegracaoDocumentosRepository>()
                .Register<IApiDocumentosRepository, DocumentosCommunication>()
                .Register<IEmpresaRequest, EmpresaRequest>()
                .Register<IUsuarioRequest, UsuarioRequest>()
                .Register<IContratoRequest, ContratoRequest>()
                .Register<IFuncionarioRequest, FuncionarioRequest>()
                .Register<IPosicaoFeriasService, PosicaoFeriasService>()
                .Register<IValidatorAutomacao, ValidatorAutomacao>()
                .Register<IGravarArquivoDeLog, GravarArquivoDeLog>()
                .Register<FluentValidation.IValidator<IntegracaoNotificacaoDeRescisao>, NotificacaoDeRescisaoValidation>()
                .Register<FluentValidation.IValidator<IntegracaoFerias>, IntegracaoFeriasValidator>()
                .Register<IFeriasRequest, FeriasRequest>()
                .Register<IEventoRequest, EventoRequest>();
        }
    }
}
