/*
 * Checks two download flows that read items queued on the local HTTP server. Termination notices
 * land in notificacaorescisao. Vacation bookings land in ferias and, once the row is flagged, are
 * confirmed back. The constructor seeds an already integrated company, employee and previsaoferias
 * row for 0001/00123, which both flows join against.
 */
using System.Linq;
using System.Threading;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class DownloadsTests
    {
        private readonly EContadorFixture _fixture;

        public DownloadsTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            EContadorFixture.Reset();
            EContadorFixture.Sql(
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 0, 1)",
                "INSERT INTO belvevikecont.funcionarios(empresacodigo, funcionariocodigo, integracaocomandoid, situacaoid) VALUES ('0001', '00123', 0, 1)",
                @"INSERT INTO belvevikecont.previsaoferias(empresacodigo, funcionariocodigo, peraquisitivoinicio, peraquisitivofim, datavencimento,
                  dataconcessao, integracaocomandoid, situacaoid) VALUES ('0001', '00123', '2025-03-02', '2026-03-01', '2026-03-01', '2027-01-31', 0, 1)");
        }

        [Fact]
        public void TerminationNoticesAreDownloadedIntoTheirTable()
        {
            EContadorFixture.Sql("INSERT INTO belvevikecont.motivodesligamento VALUES (31, 2)");
            // JArray.Parse accepts this relaxed JSON with unquoted names and single quotes. Put
            // fills the named queue that the service then reads from.
            EContadorFixture.Put("notificacoes-rescisao", JArray.Parse(@"[{ empresaExternoId: '0001', funcionarioExternoId: '00123',
                documento: 'https://econtador/aviso.pdf', tipoAvisoPrevio: 'Indenizado', emissor: 'Empregador', solicitacao: '2026-11-30T10:00:00',
                simulacao: false, tipoDesligamentoId: 2 }]"));

            _fixture.Get<IIntegracaoNotificacaoDeRescisaoAppService>().Execute(CancellationToken.None).Wait();

            var notificacao = EContadorFixture.Rows("SELECT empresacodigo, funcionariocodigo, documento, tipoaviso, tipodesligamento, statusnotificacao FROM belvevikecont.notificacaorescisao").Single();
            // The payload says tipoDesligamentoId 2 but the row must hold 31. The
            // motivodesligamento row inserted above pairs 31 with 2, so the value is translated
            // through that table.
            Assert.Equal(new object[] { "0001", "00123", "https://econtador/aviso.pdf", "Indenizado", 31, 7 }, notificacao);
            Assert.Single(EContadorFixture.Rows("SELECT * FROM belvevikecont.comunicacaolog"));
        }

        [Fact]
        public void VacationBookingsAreDownloaded_AndAConfirmedBookingGoesBack()
        {
            EContadorFixture.Put("agendamentos-ferias", JArray.Parse(@"[{ id: 5501, de: '2026-12-01T00:00:00', ate: '2026-12-30T00:00:00',
                adiantamentodecimoterceiro: true, abonodias: 0, anotacoes: 'férias de fim de ano', observacoes: '',
                empresa: { externoid: '0001' }, funcionario: { externoid: '00123' } }]"));
            var ferias = _fixture.Get<IIntegracaoFeriasAppService>();

            ferias.Execute(CancellationToken.None).Wait();
            var baixado = EContadorFixture.Rows("SELECT feriasintegradorid, aquisitivode, usufruidode, adiantamento13 FROM belvevikecont.ferias").Single();
            Assert.Equal(5501, baixado[0]);
            // The booking carries only de/ate and no acquisition period. The expected aquisitivode
            // equals the peraquisitivoinicio seeded in the constructor, so it comes from the
            // matching previsaoferias row.
            Assert.Equal(new System.DateTime(2025, 3, 2), baixado[1]);
            // Flagging the downloaded row with integracaocomandoid 1 makes the second pass, on the
            // same resolved service, send the confirmation.
            EContadorFixture.Sql("UPDATE belvevikecont.ferias SET integracaocomandoid = 1");
            ferias.Execute(CancellationToken.None).Wait();

            var confirmado = EContadorFixture.Received("agendamentos-ferias/confirmar").Single();
            Assert.Equal(5501, (int) confirmado["Id"]);
            // After confirming, the row is expected back at integracaocomandoid 0 with
            // statusintegradorid 1.
            Assert.Equal(new object[] { 0, 1 }, EContadorFixture.Rows("SELECT integracaocomandoid, statusintegradorid FROM belvevikecont.ferias").Single());
        }
    }
}
