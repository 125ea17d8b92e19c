/*
 * Exercises the request and reply helpers of the integration. RetornoIntegracao turns the API's
 * reply text and the command into a status and a log line, and UtilidadesDiversas deletes the sent
 * file only for a success status. EmpresaRequest and FuncionarioRequest build company and employee
 * bodies from rows, and DocumentoRequest reads a file into Base64. Each test builds its helper
 * directly, using temporary files from Path.GetTempFileName or a jornada repository that echoes
 * its codes, and removes any file the code under test leaves behind.
 */
using System;
using System.Globalization;
using System.IO;
using AutoMapper;
using Belvevik.OnPremises.EContador.Application.Contracts.Mapper;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Btrieve;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Resources.Api;
using Belvevik.OnPremises.EContador.Domain.Resources.ArquivoBase64;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoDocumento;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoEmpresa;
using Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoFuncionarios;
using Belvevik.OnPremises.EContador.Domain.Resources.Utilidades;
using Xunit;

namespace Belvevik.OnPremises.EContador.Tests
{
    public class RetornoIntegracaoTests
    {
        [Fact]
        public void EmptyReply_IsSuccess_AndTheDocumentsJobDeletesTheSentFile()
        {
            var arquivo = Path.GetTempFileName();
            // An empty reply counts as Sucesso, so ExclusaoArquivoIntegracaoTemporario then
            // removes the file.
            var status = new RetornoIntegracao().RetornaSituacao(string.Empty, ComandoIntegracao.incluir);

            new UtilidadesDiversas().ExclusaoArquivoIntegracaoTemporario(status, arquivo);

            Assert.Equal(StatusIntegracao.Sucesso, status);
            Assert.False(File.Exists(arquivo));
        }

        [Theory]
        [InlineData(ComandoIntegracao.Alterar, StatusIntegracao.ErroAtualizacao)]
        [InlineData(ComandoIntegracao.Excluir, StatusIntegracao.ErroExclusao)]
        [InlineData(ComandoIntegracao.Integrar, StatusIntegracao.ErroInclusao)]
        public void ErrorReply_GivesTheErrorOfTheCommand_AndKeepsTheFile(ComandoIntegracao comando, StatusIntegracao esperado)
        {
            var arquivo = Path.GetTempFileName();
            // Any non-empty reply is an error, and the command picks which one: Alterar gives
            // ErroAtualizacao, Excluir gives ErroExclusao and Integrar gives ErroInclusao.
            var status = new RetornoIntegracao().RetornaSituacao("CNPJ inválido", comando);

            new UtilidadesDiversas().ExclusaoArquivoIntegracaoTemporario(status, arquivo);

            Assert.Equal(esperado, status);
            Assert.True(File.Exists(arquivo));
            // The error status left the file in place, so the test deletes it itself.
            File.Delete(arquivo);
        }

        [Fact]
        public void RetornaApi_TellsSuccessFromErrorsForTheLog()
        {
            var retorno = new RetornoIntegracao();

            // Null and empty replies both give the success text of the command. The literal text
            // "null" is treated as an error, and an error message has the reply appended right
            // after "corretamente." with no space, as in "corretamente.falhou".
            Assert.Equal("Exclusão realizada com sucesso.", retorno.RetornaApi(null, ComandoIntegracao.Excluir));
            Assert.Equal("Integração realizada com sucesso.", retorno.RetornaApi(string.Empty, ComandoIntegracao.Integrar));
            Assert.StartsWith("Favor verificar", retorno.RetornaApi("null", ComandoIntegracao.Integrar));
            Assert.EndsWith("corretamente.falhou", retorno.RetornaApi("falhou", ComandoIntegracao.Excluir));
        }
    }

    public class EmpresaRequestTests
    {
        /// <summary>
        /// Only regime and personality vary; the other fields are fixed so Body_IsBuiltFromTheRow
        /// can check them.
        /// </summary>
        private static EmpresaIntegracao Empresa(string regime, string personalidade) => new EmpresaIntegracao
        {
            ExternoId = "0001", Nome = "Padaria Lima", Cep = "01310-100", CodigoMunicipio = "3550308",
            RegimeTributario = regime, Personalidade = personalidade
        };

        [Fact]
        public void Body_IsBuiltFromTheRow()
        {
            var body = new EmpresaRequest().RetornarEmpresaRequest(Empresa("R", "J"));

            Assert.Equal("0001", body.ExternoId);
            Assert.Equal("Padaria Lima", body.Nome);
            // The hyphen is stripped: "01310-100" becomes "01310100".
            Assert.Equal("01310100", body.Cep);
            Assert.Equal("3550308", body.CodMunicipio);
            // Ativa comes out true although the row sets nothing for it.
            Assert.True(body.Ativa);
            Assert.Equal("1", body.RegimeTributario);
        }

        [Theory]
        [InlineData("E", "J", "1")]
        [InlineData("C", "J", "2")]
        [InlineData("M", "J", "3")]
        [InlineData("A", "J", "4")]
        [InlineData("I", "J", "5")]
        [InlineData("N", "J", "6")]
        [InlineData("R", "F", "8")]
        [InlineData("X", "J", "")]
        public void RegimeTributario_IsConvertedToTheEContadorTag(string regime, string personalidade, string esperado)
        {
            Assert.Equal(esperado, new EmpresaRequest().RetornarEmpresaRequest(Empresa(regime, personalidade)).RegimeTributario);
        }
    }

    public class FuncionarioRequestTests
    {
        /// <summary>
        /// Echoes the company and jornada codes into Entrada, so a test can see which codes
        /// FuncionarioRequest passed; the two directory arguments are ignored.
        /// </summary>
        private class JornadaFake : IGpsJornSemanalRepository
        {
            public Horarios RetornarHorario(string dirP, string dirG, string empresaCodigo, string jornadaCodigo) =>
                new Horarios { Entrada = empresaCodigo + "-" + jornadaCodigo };
        }

        private static FuncionarioRequest Criar()
        {
            // As 045 builds the mapper: the two profiles, everything else by AutoMapper's inline maps.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new DomainToViewModelMappingProfile());
                cfg.AddProfile(new ViewModelToDomainMappingProfile());
            });
            return new FuncionarioRequest(config.CreateMapper(), new JornadaFake());
        }

        [Fact]
        public void CadastroBody_MapsTheRowAndTranslatesGapCodes()
        {
            var funcionario = new IntegracaoFuncionario
            {
                ExternoId = "77", Nome = "Ana Souza", Cpf = "12345678909", EmpresaCodigo = "0001", JornadaCodigo = "02",
                FormaDePagamento = "1", EstadoCivil = "2", Sexo = "F", Estado = "SP", Naturalidade = "",
                Nacionalidade = "105", DataAdmissao = new DateTime(2020, 3, 2), Afastamento = new DateTime(2024, 5, 6)
            };

            var body = Criar().RetornarFuncionarioCadastroRequest(new ProempConfig(), funcionario);

            Assert.Equal("Ana Souza", body.Nome);
            Assert.Equal("12345678909", body.Cpf);
            Assert.Equal("0001-02", body.Horarios.Entrada);
            // Payment code 1 becomes 5, sex F becomes FEMININO, and state abbreviations become
            // two-digit numeric codes.
            Assert.Equal("5", body.FormaDePagamento);
            Assert.Equal("2", body.EstadoCivil);
            Assert.Equal("FEMININO", body.Sexo);
            Assert.Equal("35", body.Estado);
            // Naturalidade is empty in the row, so the birth state falls back to Estado and gives
            // 35, as SP does.
            Assert.Equal("35", body.Naturalidade);
            // Dates go out in round-trip form with a -03:00 offset. Estabilidade is one day before
            // admission: an admission on the 2nd gives the 1st of the same month.
            Assert.Equal("2024-05-06T00:00:00.0000000-03:00", body.Afastamento);
            Assert.Equal("2020-03-01T00:00:00.0000000-03:00", body.Estabilidade);
        }

        [Fact]
        public void CadastroBody_UsesTheBirthStateWhenGiven_AndLeavesUnknownCodesEmpty()
        {
            var funcionario = new IntegracaoFuncionario { Estado = "SP", Naturalidade = "RJ", FormaDePagamento = "99", Sexo = "X", DataAdmissao = DateTime.Today };

            var body = Criar().RetornarFuncionarioCadastroRequest(new ProempConfig(), funcionario);

            // A given Naturalidade wins over Estado: RJ gives 33.
            Assert.Equal("33", body.Naturalidade);
            // Unknown payment and sex codes leave the fields null, unlike the empty string an
            // unknown regime gives.
            Assert.Null(body.FormaDePagamento);
            Assert.Null(body.Sexo);
        }

        [Fact]
        public void CadastroBody_DatesOfNowAreTheBrasiliaClock()
        {
            // A window of one second either side of the call. DateTimeOffset comparison goes by
            // instant, so a -03:00 string still falls inside the UTC bounds.
            var antes = DateTimeOffset.UtcNow.AddSeconds(-1);
            var body = Criar().RetornarFuncionarioCadastroRequest(new ProempConfig(), new IntegracaoFuncionario { DataAdmissao = DateTime.Today });
            // InicioVigencia is read from a freshly built Complementare, so it too must be a time
            // of now.
            var vigencia = new Complementare().InicioVigencia;
            var depois = DateTimeOffset.UtcNow.AddSeconds(1);

            Assert.InRange(DateTimeOffset.Parse(body.EmissaoIdentidade, CultureInfo.InvariantCulture), antes, depois);
            Assert.InRange(DateTimeOffset.Parse(vigencia, CultureInfo.InvariantCulture), antes, depois);
        }
    }

    public class DocumentoRequestTests
    {
        [Fact]
        public void OnlyDocumentsOfTheGuiasTitleCarryAGuia_AndTheFileGoesAsBase64()
        {
            var arquivo = Path.GetTempFileName();
            // The bytes 1, 2, 3 encode to the Base64 text "AQID".
            File.WriteAllBytes(arquivo, new byte[] { 1, 2, 3 });
            var request = new DocumentoRequest(new ArquivoBase64(), new UtilidadesDiversas());

            var guia = request.PrepararDocumentoRequest(new IntegracaoDocumentos { TipoDocumento = 4, CaminhoArquivo = arquivo, ReceitaCodigo = "2089" });
            // Type 1 with a path that does not exist: no Guia is attached, and Arquivo comes back
            // empty without an exception.
            var outro = request.PrepararDocumentoRequest(new IntegracaoDocumentos { TipoDocumento = 1, CaminhoArquivo = arquivo + ".x" });

            Assert.Equal("AQID", guia.Arquivo);
            // Type 4 carries a Guia whose Tipo repeats the type and whose CodigoReceita is the
            // row's ReceitaCodigo.
            Assert.Equal(4, guia.Guia.Tipo);
            Assert.Equal("2089", guia.Guia.Propriedades.CodigoReceita);
            Assert.Null(outro.Guia);
            Assert.Equal(string.Empty, outro.Arquivo);
            File.Delete(arquivo);
        }
    }
}
