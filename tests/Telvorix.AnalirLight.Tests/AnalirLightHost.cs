/*
 * Builds one shared application host for the tests. The static constructor starts the AnalirWeb
 * server, fills the global SimpleInjector container and configures AutoMapper. It then loads the
 * in-memory repository from the cache database and creates the scheduler. Get resolves from that
 * container, SignIn runs the authorisation-code sign-in and stores a UserContext, Queue writes and
 * caches one declaration with its history row, and History reads that row back. Queue needs a
 * prior SignIn, since it takes the licence and login from the stored UserContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AnalirWeb;
using AutoMapper;
using SimpleInjector;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Security;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Domain.AppServices;
using Telvorix.AnalirLight.Domain.Services;
using Telvorix.AnalirLight.Messaging;
using Telvorix.AnalirLight.Persistence;
using Telvorix.AnalirLight.Persistence.Repositories;
using Telvorix.AnalirLight.Resources;
using Telvorix.AnalirLight.Security;
using Telvorix.AnalirLight.ViewModel;

namespace Telvorix.AnalirLight.Tests
{
    /// <summary>
    /// The container as App.SetupContainer fills it (less the WPF windows), on a temporary SQLite file,
    /// with the AnalirWeb stand-in for the maker's APIs and sign-in server on 127.0.0.1:47120.
    /// </summary>
    public static class AnalirLightHost
    {
        /// <summary>
        /// There is one root per test process; the database file and the IRPF2021 tree live under
        /// it.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "analirlight-" + Guid.NewGuid().ToString("N"));
        public static readonly AnalirWebServer Web;

        /// <summary>
        /// Runs once, on the first use of any member. SimpleInjector locks the container at its
        /// first resolution, so every registration must come before the resolutions at the end.
        /// </summary>
        static AnalirLightHost()
        {
            Directory.CreateDirectory(Root);
            Web = new AnalirWebServer("http://127.0.0.1:47120/");
            var container = TelvorixDepedencyContainer.Container;
            var configLocator = new ConfigurationLocator();
            container.RegisterSingleton<IConfigurationLocator>(configLocator);
            container.RegisterSingleton(new ApplicationViewModel());
            // The file name comes from configuration but is placed under Root; the lambda runs
            // once, when the singleton is first resolved.
            container.Register<IDbConnection>(() => new DbConnection(Path.Combine(Root, configLocator.GetConfigValue("Telvorix.Local.DataBase"))), Lifestyle.Singleton);
            container.Register<IProvideCacheRepository, CacheRepository>(Lifestyle.Singleton);
            container.Register<IDeclaracaoArquivoCacheRepository, DeclaracaoArquivoCacheRepository>(Lifestyle.Singleton);
            container.Register<IDeclaracaoArquivoSincronizarRepository, DeclaracaoArquivoSincronizarRepository>(Lifestyle.Singleton);
            container.Register<IManageMemCacheDbSync, CacheSyncManager>(Lifestyle.Singleton);
            container.Register<IRepository, InMemoryRepository>(Lifestyle.Singleton);
            container.Register<IRefreshTokenCacheService, RefreshTokenCacheService>();
            container.Register<ILoginCacheService, LoginCacheService>();
            container.Register<IAuthProvider, AuthProvider>();
            container.Register<ITokenProvider, TokenProvider>();
            container.Register<LoginViewModel>();
            // Registers every IDataSyncService<> implementation in DeclaracaoService's assembly,
            // including the one for UserContext that SignIn uses.
            container.Register(typeof(IDataSyncService<>), new[] { typeof(DeclaracaoService).Assembly });
            // Each consumer gets a Logger closed over its own implementation type, as a singleton
            // per closed type.
            container.RegisterConditional(typeof(ILogger), c => typeof(Logger<>).MakeGenericType(c.Consumer.ImplementationType), Lifestyle.Singleton, c => true);
            container.Register(typeof(IHttpServiceClient<>), typeof(HttpServiceClient<>));
            container.Register(typeof(IAppService<>), new[] { typeof(DeclaracaoService).Assembly }, Lifestyle.Transient);
            container.Register<ISchedulerService, FileResyncSchedulerService>(Lifestyle.Singleton);
            container.RegisterSingleton<IEventBus>(new EventBus());

            // Queue needs this for its call to Mapper.Map.
            AutoMapperConfiguration.Configure();
            CacheInitializer.InitializeRepoFromCacheDb();
            // Resolving it here builds the scheduler singleton during setup instead of inside a
            // test.
            Get<ISchedulerService>();
        }

        public static T Get<T>() where T : class => TelvorixDepedencyContainer.Get<T>();

        /// <summary>
        /// Sign-in as the login page does it: the browser opens the authorize address, the sign-in server
        /// redirects with a code, AuthProvider exchanges it; then the user context is stored (SetIdentity).
        /// </summary>
        public static async Task<Tuple<string, string>> SignIn(string login)
        {
            // The user is added to the AnalirWeb server and made the signed-in one, so the
            // authorize request answers for this login.
            Web.AddUser(login, "777", Guid.NewGuid().ToString(), 2, true);
            Web.SignedInUser = login;
            var authProvider = Get<IAuthProvider>();
            string redirect;
            // Redirects are not followed, so the Location header carrying the code can be read and
            // handed to AuthProvider.
            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                redirect = (await browser.GetAsync(await authProvider.GetAuthUriAsync())).Headers.Location.ToString();
            var tokens = await authProvider.IsAuthorisedUserAsync(redirect);

            var tokenProvider = Get<ITokenProvider>();
            // Item2 is the identity token, from which login and licence are read. The exercise
            // year is fixed at 2021 to match Queue and History.
            Get<IDataSyncService<UserContext>>().SyncAsync(new UserContext
            {
                Login = tokenProvider.ExtractUserLoginFromIdentityToken(tokens.Item2),
                NumeroCol = tokenProvider.ExtractUserLicenceFromIdentityToken(tokens.Item2),
                PermittedAnoExercicio = 2021
            });
            authProvider.CheckCreationUserInfo(tokens.Item1, tokens.Item2);
            return tokens;
        }

        /// <summary>
        /// Writes a declaration XML into the IRPF2021 folder tree and queues it as DeclaracaoQueueViewModel does
        /// for a Created event (read, validate, cache, history row): returns the cache row id, 0 if not queued.
        /// </summary>
        public static int Queue(string cpf, string nome, string recibo = "1234567890", string fileCpf = null)
        {
            // fileCpf lets the file name carry a different CPF from the folder and the XML
            // content.
            var fileName = (fileCpf ?? cpf) + "-IRPF-A-2021-2020-ORIGI.xml";
            var folder = Path.Combine(Root, "IRPF2021", "aplicacao", "dados", cpf);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            File.WriteAllText(path,
                $"<DECLARACAOIRPF><copiaIdentificador nome=\"{nome} \" cpf=\"{cpf}\" numReciboTransmitido=\"{recibo}\" />" +
                "<contribuinte dddCelular=\"11\" celular=\"987654321\" email=\"contribuinte@example.com\" dataNascimento=\"01011980\" /></DECLARACAOIRPF>");

            // The contributor fields are read back from the written XML, not taken from the
            // arguments.
            var contribuinte = new XmlDeclaracaoReader(path).GetDadosContribuinteXml();
            var file = new FileInfo(path);
            var detail = new DeclaracaoArquivoDetail
            {
                AnoExercicio = 2021, Cpf = cpf, ArquivoNome = fileName, Path = path,
                Nome = contribuinte.Nome, Apelido = contribuinte.Apelido, DDD = contribuinte.DDD, Celular = contribuinte.Celular,
                NumReciboTransmitido = contribuinte.NumReciboTransmitido, Email = contribuinte.Email, DataNascimento = contribuinte.DataNascimento,
                DataArquivoCriacao = file.CreationTime.ToString(), DataArquivoAtualizacao = file.LastAccessTime.ToString(),
                LicenseNumeroCol = Get<IRepository>().Get<UserContext>().First().NumeroCol
            };
            // An invalid detail returns 0 before either row is saved.
            if (!new DeclaracaoValidator().Validate(detail).IsValid)
                return 0;
            var id = Get<IDeclaracaoArquivoCacheRepository>().Save(detail);
            // The history row is mapped from the same detail and stamped with the cached status
            // and the signed-in login.
            var history = Mapper.Map<DeclaracaoArquivoSincronizarDetail>(detail);
            history.Status = MessageResources.msgStoredCache;
            history.AtualizadoPor = Get<IRepository>().Get<UserContext>().First().Login;
            Get<IDeclaracaoArquivoSincronizarRepository>().Save(history);
            return id;
        }

        /// <summary>
        /// Looks up the history row for exercise year 2021 and the given CPF.
        /// </summary>
        public static DeclaracaoArquivoSincronizarDetail History(string cpf) => Get<IDeclaracaoArquivoSincronizarRepository>().Get(2021, cpf);
    }
}
