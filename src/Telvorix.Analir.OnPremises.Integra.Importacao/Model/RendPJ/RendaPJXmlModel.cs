/*
 * Pairs the titular and dependent colecaoRendPJ elements. Either property stays null when its
 * element is absent from the XML.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPJ
{
    public class RendaPJXmlModel
    {
        [XmlElement(ElementName = "colecaoRendPJTitular")]
        public ColecaoRendPJTitularXmlModel ColecaoRendPJTitularXml { get; set; }
        [XmlElement(ElementName = "colecaoRendPJDependente")]
        public ColecaoRendPJDependenteXmlModel ColecaoRendPJDependente { get; set; }
    }
}
