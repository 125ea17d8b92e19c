/*
 * Checks that a transaction covers only the thread that began it, and that Add returns the new
 * row's identity. It uses the integration log repository on the fixture's database.
 */
using System.Linq;
using System.Threading;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Telvorix.Core.Application.Interfaces;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class ContextManagerTests
    {
        private readonly EContadorFixture _fixture;

        public ContextManagerTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            EContadorFixture.Reset();
        }

        [Fact]
        public void ATransactionBelongsToItsThread_AndAnInsertAnswersItsIdentity()
        {
            var unitOfWork = _fixture.Get<IUnitOfWork>();
            var log = _fixture.Get<ILogIntegracaoRepository>();

            // Row 1 is inserted inside the transaction on this thread.
            unitOfWork.BeginTransaction();
            Assert.Equal(1, log.Add(new LogIntegracao { Mensagem = "desfeito" }));
            var otherId = 0;
            // The other thread's insert runs outside the transaction, gets id 2, and survives the
            // rollback.
            var other = new Thread(() => otherId = log.Add(new LogIntegracao { Mensagem = "de outra thread" }));
            other.Start();
            other.Join();
            Assert.Equal(2, otherId);
            unitOfWork.RollBack();
            // A second RollBack with nothing open is expected not to throw.
            unitOfWork.RollBack();

            // Only the other thread's row remains, read back with a trailing space, and its id 2
            // is not reused.
            Assert.Equal("de outra thread ", EContadorFixture.Rows("SELECT mensagem FROM belvevikecont.integracaolog").Single()[0]);
            Assert.Equal("de outra thread ", log.GetByProempAndCodigoId(2).Mensagem);
        }
    }
}
