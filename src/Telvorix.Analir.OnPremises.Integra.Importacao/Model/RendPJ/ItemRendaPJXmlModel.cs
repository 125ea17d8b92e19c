using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPJ
{
    /// <summary>
    /// Values stay as raw strings and are parsed with pt-BR rules only when a collection sums them.
    /// Attribute names match case-sensitively, so IRRFDecimoTerceiro and NIFontePagadora must keep
    /// their capitals.
    /// </summary>
    public class ItemRendaPJXmlModel
    {
        /// <summary>
        /// Profitax = contribuicaoPrevOficial e ImpostoRetidoFonte
        /// O Profitax aceita valores com ponto ao invés de virgula.
        /// </summary>
        [XmlAttribute("contribuicaoPrevOficial")]
        public string ContribuicaoPrevOficial { get; set; }

        /// <summary>
        /// Profitax = decimoTerceiro
        /// </summary>
        [XmlAttribute("decimoTerceiro")]
        public string DecimoTerceiro { get; set; }

        /// <summary>
        /// Profitax = IRRFDecimoTerceiro
        /// </summary>
        [XmlAttribute("IRRFDecimoTerceiro")]
        public string IRRFDecimoTerceiro { get; set; }

        /// <summary>
        /// Profitax = NIFontePagadora
        /// </summary>
        [XmlAttribute("NIFontePagadora")]
        public string NIFontePagadora { get; set; }

        /// <summary>
        /// Profitax = impostoRetidoFonte
        /// </summary>
        [XmlAttribute("impostoRetidoFonte")]
        public string ImpostoRetidoFonte { get; set; }

        /// <summary>
        /// Profitax = rendRecebidoPJ
        /// </summary>
        [XmlAttribute(AttributeName = "rendRecebidoPJ")]
        public string RendRecebidoPJ { get; set; }
    }
}
