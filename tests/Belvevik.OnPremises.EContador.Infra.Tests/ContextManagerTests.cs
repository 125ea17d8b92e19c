using System.Linq;
using System.Threading.Tasks;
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

            unitOfWork.BeginTransaction();
            Assert.Equal(1, log.Add(new LogIntegracao { Mensagem = "desfeito" }));
            Task.Run(() => Assert.Equal(2, log.Add(new LogIntegracao { Mensagem = "de outra thread" }))).Wait();
            unitOfWork.RollBack();
            unitOfWork.RollBack();

            Assert.Equal("de outra thread ", EContadorFixture.Rows("SELECT mensagem FROM belvevikecont.integracaolog").Single()[0]);
            Assert.Equal("de outra thread ", log.GetByProempAndCodigoId(2).Mensagem);
        }
    }
}
