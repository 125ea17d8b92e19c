/*
 * Recomputes the totals of an income-tax declaration and checks the attributes written back into
 * the XML. Each test loads the Declaracao.xml template from the output folder and adds items to
 * one section. It then turns the XML into a ReceitaXmlModel and runs the calculation services on
 * the model in a fixed order. Finally three services write the totals onto the same XElement.
 * Amounts are strings with a decimal comma.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.AppService;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;
using Xunit;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Tests
{
    /// <summary>The totals the import writes back into the declaration, recomputed as ImportacaoInformeXMLService does.</summary>
    public class TotaisTests
    {
        /// <summary>
        /// Every element of the template lives in this namespace; a lookup by bare name would find
        /// nothing.
        /// </summary>
        private static readonly XNamespace Ns = "http://www.receita.fazenda.gov.br/declaracao";

        private static XElement Declaracao(string quadro, params string[] itens)
        {
            // The template is loaded afresh on every call, so no test sees another's edits.
            var doc = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Declaracao.xml"));
            foreach (var item in itens)
                doc.Descendants(Ns + quadro).First().Add(XElement.Parse($"<item xmlns=\"{Ns}\" {item} />"));
            return doc;
        }

        private static XElement Recalcula(XElement doc)
        {
            var model = XmlConvert<ReceitaXmlModel>.Serialize(doc);
            // Only this call's result is taken back into model. All the calculations run before
            // the three AtualizaTotalizador calls that write onto doc.
            model = new InformeRendimentoService().CalculaInformeRendimento(model);
            new RendIsentoService().Calcular(model);
            new NFSeService().CalcularPagamento(model);
            new BensService().CalculaTotalBens(model);
            new RendAcumuladamenteService().CalculaColecao(model.RendRecebidoAcumulado);
            new ReceitaXmlService().AtualizaTotalizador(model, doc);
            new RendPFService().AtualizaTotalizador(model, doc);
            new RendTributExclusivaService().AtualizaTotalizador(model, doc);
            return doc;
        }

        /// <summary>
        /// First throws if the element is missing; a missing attribute gives null.
        /// </summary>
        private static string Total(XElement doc, string elemento, string atributo) => doc.Descendants(Ns + elemento).First().Attribute(atributo)?.Value;

        [Fact]
        public void Largest_payer_is_the_one_with_the_largest_amount()
        {
            var doc = Recalcula(Declaracao("colecaoRendPJTitular", "NIFontePagadora=\"11111111000191\" rendRecebidoPJ=\"50000,00\" contribuicaoPrevOficial=\"0,00\" impostoRetidoFonte=\"0,00\" decimoTerceiro=\"0,00\""));

            Assert.Equal("11111111000191", Total(doc, "colecaoRendPJTitular", "niMaiorFontePagadora"));
        }

        [Fact]
        public void Dependants_social_security_total_is_their_own()
        {
            var doc = Recalcula(Declaracao("pensaoQuadroAuxiliar",
                "tipoBeneficiario=\"Titular\" valor=\"2000,00\" valorPrevidenciaOficial=\"100,00\"",
                "tipoBeneficiario=\"Dependente\" valor=\"1000,00\" valorPrevidenciaOficial=\"30,00\""));

            // Titular and dependant amounts are kept apart by tipoBeneficiario: 100,00 and 30,00,
            // not 130,00.
            Assert.Equal("100,00", Total(doc, "pensaoQuadroAuxiliar", "totalPrevidenciaOficialTitular"));
            Assert.Equal("30,00", Total(doc, "pensaoQuadroAuxiliar", "totalPrevidenciaOficialDependentes"));
        }

        [Fact]
        public void Exclusive_taxation_total_keeps_the_titular_13th_when_dependants_have_no_payer()
        {
            var doc = Recalcula(Declaracao("colecaoRendPJTitular"));

            // No item is added, so 750,00 comes from the template's own values.
            Assert.Equal("750,00", Total(doc, "rendTributacaoExclusiva", "decimoTerceiro"));
            Assert.Equal("750,00", Total(doc, "rendTributacaoExclusiva", "total"));
        }

        [Fact]
        public void Exclusive_taxation_total_includes_the_financial_investment_income()
        {
            var doc = Declaracao("colecaoRendPJTitular");
            doc.Element(Ns + "rendTributacaoExclusiva").Add(XElement.Parse($"<rendAplicacoesQuadroAuxiliar xmlns=\"{Ns}\" totais=\"0,00\"><item valor=\"1000,00\" /></rendAplicacoesQuadroAuxiliar>"));

            Recalcula(doc);

            // The added item of 1000,00 plus the 750,00 already present gives 1750,00.
            Assert.Equal("1750,00", Total(doc, "rendTributacaoExclusiva", "total"));
        }

        [Fact]
        public void Titular_rent_total_is_written_when_the_declaration_has_no_dependants_section()
        {
            var doc = Declaracao("rendPFTitular");
            // The dependants section is removed before the rent is set on the first janeiro
            // element.
            doc.Element(Ns + "rendPFDependente").Remove();
            doc.Descendants(Ns + "janeiro").First().SetAttributeValue("alugueis", "1500,00");

            Recalcula(doc);

            Assert.Equal("1500,00", Total(doc, "rendPFTitular", "totalAlugueis"));
        }

        [Fact]
        public void Totals_keep_their_decimals_on_a_machine_whose_culture_uses_a_decimal_point()
        {
            var culture = CultureInfo.CurrentCulture;
            // en-US uses a decimal point, yet the total must still come out as 100,50. The finally
            // block restores the culture for later tests.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                var doc = Recalcula(Declaracao("pensaoQuadroAuxiliar", "tipoBeneficiario=\"Titular\" valor=\"2000,00\" valorPrevidenciaOficial=\"100,50\""));

                Assert.Equal("100,50", Total(doc, "pensaoQuadroAuxiliar", "totalPrevidenciaOficialTitular"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Retirement_exempt_part_is_kept_when_there_is_no_accumulated_income()
        {
            var doc = Recalcula(Declaracao("parcIsentaAposentadoriaQuadroAuxiliar", "valor=\"24000,00\" valor13Salario=\"2000,00\""));

            // Only valor enters the totals, giving 24000,00; the 2000,00 of valor13Salario is left
            // out.
            Assert.Equal("24000,00", Total(doc, "parcIsentaAposentadoriaQuadroAuxiliar", "totais"));
            Assert.Equal("24000,00", Total(doc, "rendIsentos", "parcIsentaAposentadoria"));
        }
    }
}
