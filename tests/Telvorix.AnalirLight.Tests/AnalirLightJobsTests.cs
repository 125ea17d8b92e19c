/*
 * Integration tests for the desktop jobs that sign an operator in and upload queued tax
 * declarations. They also retry refused uploads and keep the local declaration cache. The tests
 * reach the application's container, the web double (Web) and helpers such as SignIn, Queue and
 * History through the static AnalirLightHost import. Each test signs in under its own login and
 * queues a declaration with its own CPF, so the records it checks on Web and in the history are
 * not confused with those of other tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Security;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Messaging;
using Telvorix.AnalirLight.Persistence;
using Telvorix.AnalirLight.Resources;
using Telvorix.AnalirLight.ViewModel;
using Telvorix.AnalirLight.ViewModel.ViewModel;
using Xunit;
using static Telvorix.AnalirLight.Tests.AnalirLightHost;

namespace Telvorix.AnalirLight.Tests
{
    // One class: the jobs share the application's static container, SQLite file and sign-in state, so they run one at a time.
    public class AnalirLightJobsTests
    {
        /// <summary>
        /// Resolved when xUnit builds the instance for each test, from the container shared by all
        /// tests.
        /// </summary>
        private readonly IAppService<DeclaracaoCommand> _declaracaoService = Get<IAppService<DeclaracaoCommand>>();
        /// <summary>
        /// Counters live on the instance, so each test starts them at zero; the handlers below only
        /// increment them.
        /// </summary>
        private int _unauthorized;
        private int _trayErrors;

        private void OnUnauthorized(UnAuthorizedAccessEventMessage message) => _unauthorized++;

        private void OnTrayError(TrayNotifyErrorEventMessage message) => _trayErrors++;

        [Fact]
        public async Task SignIn_StoresUserContextAndSession_SignOutRevokes()
        {
            var tokens = await SignIn("operador.login");

            Assert.Equal("operador.login", Get<ILoginCacheService>().Get());
            // A fresh InMemoryRepository filled from the database shows the user context was
            // persisted and not only held in memory.
            var restarted = new InMemoryRepository(Get<IManageMemCacheDbSync>());
            restarted.SyncChangesFromDbToMem<UserContext>();
            Assert.Equal("777", restarted.Get<UserContext>().Single().NumeroCol);
            var usuario = await Get<IHttpServiceClient<UsuarioServiceClientInitializer>>().InvokeAsync<UsuarioAnalirViewModel>("UsuarioAnalir", HttpMethod.Get);
            Assert.Equal(2, usuario.TipoUsuarioId);
            // A non-empty second item means a refresh token is available while signed in; the same
            // check is expected to give null after sign-out.
            Assert.False(string.IsNullOrEmpty((await Get<IAuthProvider>().IsAuthorisedUserWithRefreshTokenAsync()).Item2));

            // The refresh token is read before SignOut so the test can check that this exact token
            // is the one the server got to revoke.
            var refreshToken = await Get<ITokenProvider>().GetRefreshTokenAsync();
            await Get<LoginViewModel>().SignOut();

            Assert.Contains(refreshToken, Web.Revoked);
            Assert.Null(Get<ILoginCacheService>().Get());
            Assert.Empty(Get<IRepository>().Get<UserContext>());
            // Sign-out must clear every place the session lived: the login cache, the stored
            // UserContext, the locator flag and the refresh token.
            Assert.False(ViewModelLocator.IsUserAuthenticated);
            Assert.Null((await Get<IAuthProvider>().IsAuthorisedUserWithRefreshTokenAsync()).Item2);
        }

        [Fact]
        public async Task SignIn_OfALoginWithALetterBeyondLatin1_IsCachedAndReadBack()
        {
            // ł lies outside Latin-1, so the round trip fails if the login cache stores the text
            // in a single-byte encoding.
            await SignIn("operadora.łucja");

            Assert.Equal("operadora.łucja", Get<ILoginCacheService>().Get());
        }

        [Fact]
        public async Task QueuedDeclaracao_IsUploadedWithTaxpayerData()
        {
            await SignIn("operador.upload");
            var id = Queue("11122233344", "MARIA DA SILVA");

            await _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = id });

            // The uploaded record is picked by CPF because Web.Imported keeps uploads from other
            // tests in the same run.
            var sent = Web.Imported.Single(c => (string)c["CPF"] == "11122233344");
            Assert.Equal("MARIA DA SILVA", (string)sent["Nome"]);
            Assert.Equal("contribuinte@example.com", (string)sent["Email"]);
            Assert.Equal("987654321", (string)sent["Celular"]);
            Assert.Equal("1234567890", (string)sent["NumReciboTransmitido"]);
            Assert.Equal(2021, (int)sent["AnoExercicio"]);
            Assert.Equal("operador.upload", (string)sent["Login"]);
            Assert.Equal(MessageResources.msgSyncSuccess, History("11122233344").Status);
        }

        [Fact]
        public async Task DeleteDeclaracaoArquivo_RemovesItOnTheServer()
        {
            await SignIn("operador.delete");
            var id = Queue("55566677788", "JOSE SOUZA");
            await _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = id });

            Assert.True(await _declaracaoService.DeleteDeclaracaoArquivo(id));

            Assert.DoesNotContain(Web.Imported.ToList(), c => (string)c["CPF"] == "55566677788");
        }

        [Fact]
        public async Task RefusedUpload_IsRetriedByTheSchedulerUpToTheMaximum_ThenFailed()
        {
            await SignIn("operador.retry");
            var id = Queue("99988877766", "ANA LIMA");
            // Subscribes before uploads are refused so the tray error raised when retries run out
            // is counted.
            Get<IEventBus>().Subscribe<TrayNotifyErrorEventMessage>(OnTrayError);
            Web.RefuseUploads = true;
            // A baseline is taken because the attempt counter is shared with earlier tests; only
            // the difference is asserted.
            var attempts = Web.UploadAttempts;
            try
            {
                // The first attempt fails while retries remain, so the history shows the retry
                // status instead of failure.
                await _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = id });
                Assert.Equal(MessageResources.msgSyncFailRetry, History("99988877766").Status);

                // Publishing this event is expected to start the scheduled retries. The loop then
                // polls every 200 ms for up to 20 seconds until the status is failed and a tray
                // error arrived.
                Get<IEventBus>().Publish(new NotifyUserContextRefreshEvent());
                var clock = Stopwatch.StartNew();
                while ((History("99988877766").Status != MessageResources.msgSyncFailed || _trayErrors == 0) && clock.Elapsed.TotalSeconds < 20)
                    Thread.Sleep(200);
            }
            finally
            {
                // Runs even when an assertion above throws, so later tests are not refused.
                Web.RefuseUploads = false;
            }

            var history = History("99988877766");
            Assert.Equal(MessageResources.msgSyncFailed, history.Status);
            // Three retries after the first attempt make four attempts in all, which is the
            // difference checked on the next line.
            Assert.Equal(3, history.retryCount);
            Assert.Equal(4, Web.UploadAttempts - attempts);
            Assert.Equal(1, _trayErrors);
        }

        [Fact]
        public async Task Upload_WhenTheFileIsGone_RecordsInvalidPath()
        {
            await SignIn("operador.semarquivo");
            var id = Queue("12312312312", "PEDRO ALVES");
            // Deletes the file at the path the cache recorded, so the upload meets a missing file.
            File.Delete(Get<IDeclaracaoArquivoCacheRepository>().Get(id).Path);

            await _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = id });

            Assert.Equal(MessageResources.msgFileOrPathInvalid, History("12312312312").Status);
        }

        [Fact]
        public async Task Upload_AfterSignOut_PublishesUnauthorizedAndKeepsItForRetry()
        {
            await SignIn("operador.expirado");
            var id = Queue("32132132132", "LUCIA REIS");
            await Get<LoginViewModel>().SignOut();
            // Subscribing only after sign-out means the single expected notice comes from the
            // upload attempt.
            Get<IEventBus>().Subscribe<UnAuthorizedAccessEventMessage>(OnUnauthorized);

            await _declaracaoService.ExecuteAsync(new DeclaracaoCommand { Id = id });

            Assert.Equal(1, _unauthorized);
            Assert.Equal(MessageResources.msgSyncFailRetry, History("32132132132").Status);
            // The declaration is not lost: it stays marked for retry and nothing reached the
            // server.
            Assert.DoesNotContain(Web.Imported.ToList(), c => (string)c["CPF"] == "32132132132");
        }

        [Fact]
        public void DeclaracaoValidator_RefusesWrongYearAndCpfNotMatchingTheFileName()
        {
            // The file name starts with the declarant's CPF; changing only that prefix is enough
            // to raise the CPF mismatch error.
            var valid = new DeclaracaoArquivoDetail { AnoExercicio = 2021, Cpf = "11122233344", ArquivoNome = "11122233344-IRPF-A-2021-2020-ORIGI.xml" };
            Assert.True(new DeclaracaoValidator().Validate(valid).IsValid);

            valid.ArquivoNome = "44433322211-IRPF-A-2021-2020-ORIGI.xml";
            Assert.Equal(MessageResources.msgDeclaranteCpfWithFileName, new DeclaracaoValidator().Validate(valid).Errors.Single().ErrorMessage);

            // Without AnoExercicio the only error is the year one, since the name still begins
            // with the CPF.
            var semAno = new DeclaracaoArquivoDetail { Cpf = "11122233344", ArquivoNome = "11122233344.xml" };
            Assert.Equal(MessageResources.msgAnoExercicio, new DeclaracaoValidator().Validate(semAno).Errors.Single().ErrorMessage);
        }

        [Fact]
        public void CacheRepository_SaveKeepsOneRowPerYearAndCpf_AndReportsNoChange()
        {
            var repository = Get<IDeclaracaoArquivoCacheRepository>();
            var detail = new DeclaracaoArquivoDetail { AnoExercicio = 2021, Cpf = "10120230340", ArquivoNome = "a.xml", Path = "/x/a.xml", DataArquivoAtualizacao = "01/01/2021 10:00:00" };
            var id = repository.Save(detail);

            // Saving the same year, CPF, file and date again returns 0 to report that nothing
            // changed.
            Assert.Equal(0, repository.Save(new DeclaracaoArquivoDetail { AnoExercicio = 2021, Cpf = "10120230340", ArquivoNome = "a.xml", Path = "/x/a.xml", DataArquivoAtualizacao = "01/01/2021 10:00:00" }));
            // A different file for the same year and CPF overwrites the existing row and returns
            // its id, so one row per year and CPF remains.
            Assert.Equal(id, repository.Save(new DeclaracaoArquivoDetail { AnoExercicio = 2021, Cpf = "10120230340", ArquivoNome = "b.xml", Path = "/x/b.xml", DataArquivoAtualizacao = "02/01/2021 10:00:00" }));
            Assert.Equal("b.xml", repository.Get(id).ArquivoNome);
            Assert.Single(repository.GetAll(), d => d.Cpf == "10120230340");
        }
    }
}
