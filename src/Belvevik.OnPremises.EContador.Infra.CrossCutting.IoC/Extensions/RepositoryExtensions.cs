/*
 * Registers the data access layer: a Pervasive ODBC context manager for the Telvorix data library,
 * Pervasive and Btrieve repositories, and communication classes for the EContador API. The ODBC
 * connection string is built lazily inside a factory delegate. The first time the delegate runs,
 * it reads the user and password through IConfigurationCryptography, resolved from the same
 * injector, joins them with the server name and DSN passed in, and caches the result in a captured
 * local. The two aliases at the top select the API user repository and communication types by full
 * name.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Btrieve;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Infra.Data.Btrieve;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Contratos;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Funcionarios;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Contratos;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Funcionarios;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.PrevisoesFerias;
using System.Data.Odbc;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;
using IUsuarioRepository = Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.IApiUsuarioRepository;
using UsuarioCommunication = Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.UsuarioCommunication;

namespace Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// serverName and dsn are captured by the delegate below and are read only when the first
        /// connection is created, not when this method runs.
        /// </summary>
        public static CoreInjector AddRepository(this CoreInjector coreInjector, string serverName, string dsn)
        {
            if (coreInjector == null)
                return coreInjector;

            // Lives as long as the registered delegate because the closure captures it; while it
            // is empty, the string has not been built yet.
            string connFormat = string.Empty;

            // Two context managers are registered: this assembly's IContextManager, and the
            // Telvorix one, built from a connection factory and the query text "select @@identity"
            // passed as its second argument.
            return coreInjector
                .Register<IContextManager, ContextManager>()
                .Register<Telvorix.Core.Data.Contracts.Context.IContextManager>(() => new Telvorix.Core.Data.Context.ContextManager(delegate
                {
                    // Once the string is set, later calls skip the cryptography lookup and reuse
                    // the cached value.
                    if (string.IsNullOrWhiteSpace(connFormat))
                    {
                        // Resolving here rather than at registration time means
                        // IConfigurationCryptography only has to be registered before the first
                        // connection is requested, for example by AddDomain.
                        var _crypt = coreInjector.GetService<IConfigurationCryptography>();

                        // Configuration keys for the Pervasive credentials; whatever
                        // GetConfigCriptografado returns goes directly into UID and PWD below.
                        var user = _crypt.GetConfigCriptografado("UserPervasive");
                        var pass = _crypt.GetConfigCriptografado("PasswordPervasive");

                        // With serverName "SRV" and dsn "DADOS", this yields Driver={Pervasive
                        // ODBC Client Interface};ServerName=SRV;dbq=DADOS;UID=<user>;PWD=<pass>;
                        // with the returned credentials in place of the brackets.
                        connFormat =
                        "Driver={Pervasive ODBC Client Interface};" +
                        "ServerName=" + serverName + ";" +
                        "dbq=" + dsn + ";" +
                        "UID=" + user + ";" +
                        "PWD=" + pass + ";";
                    }

                    // A new OdbcConnection is created on each call, and the constructor does not
                    // open it; only the connection string is reused.
                    return new OdbcConnection(connFormat);
                }, "select @@identity"))

                #region Pervasive
                .Register<IIntegracaoEmpresaRepository, IntegracaoEmpresaRepository>()
                #endregion

                #region Communications
                .Register<IApiEmpresasRepository, EmpresaCommunication>()
                .Register<IApiTenantRepository, TenantTokenCommunication>()
                .Register<IUsuarioRepository, UsuarioCommunication>()
                .Register<ITokenService, TokenService>()

                //Contratos
                .Register<IIntegracaoContratosRepository, IntegracaoContratosRepository>()
                .Register<IApiContratosRepository, ContratosCommunication>()

                //Funcionarios
                .Register<IIntegracaoFuncionarioRepository, IntegracaoFuncionarioRepository>()

                //Btrieve
                .Register<IGpsJornSemanalRepository, GpsJornSemanalRepository>()

                .Register<IApiFuncionariosRepository, FuncionariosCommunication>()

                // Previsoes Ferias
                .Register<IIntegracaoPrevisaoFeriasRepository, IntegracaoPrevisaoFeriasRepository>()
                .Register<IApiPrevisaoFeriasRepository, PrevisaoFeriasCommunication>()

                //Notificacao De Rescisao
                .Register<IApiNotificacaoDeRescisaoRepository, NotificacaoDeRescisaoCommunication>()
                .Register<IIntegracaoNotificacaoDeRescisaoRepository, NotificacaoDeRescisaoRepository>()

                //Logger
                .Register<IGravarArquivoDeLogRepository, GravarArquivoDeLogRepository>()

                //Integracao Ferias
                .Register<IIntegracaoFeriasRepository, IntegracaoFeriasRepository>()
                .Register<IApiIntegracaoFeriasRepository, IntegracaoFeriasCommunication>()

                //EventosFolhaNet
                .Register<IIntegracaoEventosRepository, IntegracaoEventosRepository>()
                .Register<IApiEventosRepository, IntegracaoEventoCommunication>();
            #endregion
        }
    }
}
