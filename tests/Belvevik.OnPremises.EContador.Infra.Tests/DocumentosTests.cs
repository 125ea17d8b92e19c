/*
 * Checks document upload end to end. Each test's constructor resets the shared database and HTTP
 * server, writes a small temp file and seeds a pending company, a documento row and a
 * parametrosdoc row that points at that file. The two tests differ only in whether
 * ISenderAppService runs before IIntegracaoDocumentoAppService. They then assert on the captured
 * body, the documento situacaoid, the log message and whether the file still exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class DocumentosTests
    {
        private readonly EContadorFixture _fixture;
        /// <summary>
        /// A fresh Guid per test instance keeps the path unique, so one test's deletion check never
        /// sees the other test's file.
        /// </summary>
        private readonly string _arquivo = Path.Combine(Path.GetTempPath(), $"guia-{Guid.NewGuid():N}.pdf");

        public DocumentosTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            EContadorFixture.Reset();
            File.WriteAllText(_arquivo, "%PDF guia DARF");
            // The documento row's empresaid 1 relies on Reset restarting identities, so the
            // company inserted just before gets id 1. The parametrosdoc insert is positional, with
            // the temp file path as its fifth value.
            EContadorFixture.Sql(
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0)",
                "INSERT INTO belvevikecont.documento(identificacao, empresaid, integracaocomandoid, situacaoid) VALUES ('DARF 07/2026', 1, 1, 0)",
                $@"INSERT INTO belvevikecont.parametrosdoc VALUES (1, 'DARF', 'Guia do IRRF', 1, '{_arquivo}', 'guia', 1, '2026-08-20',
                   '150,00', 1, 'OP1', 'folha.exe', '2026-07-01', 'pagar em dia', '123', '0561', '2026-07-01', 1)",
                "INSERT INTO belvevikecont.tipodocumento VALUES (1, 'Guias')", "INSERT INTO belvevikecont.extensao VALUES (1, 'pdf')",
                "INSERT INTO belvevikecont.sistema VALUES (1, 'Folha')", "INSERT INTO belvevikecont.titulodocumento VALUES (1, 'DARF')");
        }

        [Fact]
        public void ADocumentFileIsSentAsBase64_AndTheTemporaryFileRemoved()
        {
            _fixture.Get<ISenderAppService>().Execute(CancellationToken.None).Wait();

            _fixture.Get<IIntegracaoDocumentoAppService>().Execute(CancellationToken.None).Wait();

            var documento = EContadorFixture.Received("documentos").Single();
            Assert.Equal("%PDF guia DARF", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string) documento["Arquivo"])));
            Assert.Equal("0001", (string) documento["EmpresaExternoId"]);
            Assert.Equal(new object[] { 1 }, EContadorFixture.Rows("SELECT situacaoid FROM belvevikecont.documento").Single());
            Assert.False(File.Exists(_arquivo));
        }

        [Fact]
        public void ARefusedCallLeavesTheRowInError_AndKeepsTheFile()
        {
            // With no sender run, the company row stays as inserted. The call is still expected to
            // be made, but the row ends at situacaoid 3, the "Empresa não encontrada" text is
            // logged and the file is left in place.
            _fixture.Get<IIntegracaoDocumentoAppService>().Execute(CancellationToken.None).Wait();

            Assert.NotEmpty(EContadorFixture.Received("documentos"));
            Assert.Equal(new object[] { 3 }, EContadorFixture.Rows("SELECT situacaoid FROM belvevikecont.documento").Single());
            Assert.Contains("Empresa não encontrada", (string) EContadorFixture.Rows("SELECT mensagem FROM belvevikecont.integracaolog").Single()[0]);
            Assert.True(File.Exists(_arquivo));
        }
    }
}
