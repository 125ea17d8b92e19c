/*
 * Maps the titular's collection of ItemRendaPJXmlModel entries along with string total attributes
 * as they appear in the XML. The four Soma methods rebuild those totals from the items by parsing
 * one attribute per item under pt-BR rules. The stored strings are left as read and are never
 * checked against the computed sums.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPJ
{
    public class ColecaoRendPJTitularXmlModel
    {
        /// <summary>
        /// This array binds only item elements in the Receita declaration namespace, while the
        /// attributes below use no namespace.
        /// </summary>
        [XmlElement(ElementName = "item", Namespace = "http://www.receita.fazenda.gov.br/declaracao")]
        public ItemRendaPJXmlModel[] ItemRendaPJXml { get; set; }

        [XmlAttribute(AttributeName = "niMaiorFontePagadora")]
        public string NiMaiorFontePagadora { get; set; }

        /// <summary>
        /// Profitax = contribuicaoPrevOficial e ImpostoRetidoFonte
        /// O Profitax aceita valores com ponto ao invés de virgula.
        /// </summary>
        [XmlAttribute(AttributeName = "totaisContribuicaoPrevOficial")]
        public string TotaisContribuicaoPrevOficial { get; set; }
        /// <summary>
        /// Profitax = decimoTerceiro
        /// </summary>
        [XmlAttribute(AttributeName = "totaisDecimoTerceiro")]
        public string TotaisDecimoTerceiro { get; set; }
        /// <summary>
        /// Profitax = IRRFDecimoTerceiro
        /// </summary>
        [XmlAttribute(AttributeName = "totaisImpostoRetidoFonte")]
        public string TotaisImpostoRetidoFonte { get; set; }
        /// <summary>
        /// Profitax = rendRecebidoPJ
        /// </summary>
        [XmlAttribute(AttributeName = "totaisRendRecebidoPJ")]
        public string TotaisRendRecebidoPJ { get; set; }

        /// <summary>
        /// Gives null for a null array and 0 for an empty one. Each item is parsed independently,
        /// so a single unparseable value makes the whole sum throw FormatException.
        /// </summary>
        public decimal? SomaContribuicaoPrevOficial()
        {
            return ItemRendaPJXml?
                .Sum(x => Convert.ToDecimal(x.ContribuicaoPrevOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Adds the decimoTerceiro attribute of every item. A null item in the array throws
        /// NullReferenceException before parsing.
        /// </summary>
        public decimal? SomaDecimaTerceiro()
        {
            return ItemRendaPJXml?
                .Sum(x => Convert.ToDecimal(x.DecimoTerceiro.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Adds impostoRetidoFonte per item. IRRFDecimoTerceiro is a different attribute and is not
        /// included.
        /// </summary>
        public decimal? SomaImpostoRetidoFonte()
        {
            return ItemRendaPJXml?
                .Sum(x => Convert.ToDecimal(x.ImpostoRetidoFonte.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Adds rendRecebidoPJ per item under the same null and empty rules as the other Soma
        /// methods.
        /// </summary>
        public decimal? SomaRecebidoPJ()
        {
            return ItemRendaPJXml?
                .Sum(x => Convert.ToDecimal(x.RendRecebidoPJ.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
