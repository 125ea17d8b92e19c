/*
 * XML-bound section holding a total attribute as text and two child elements of the same
 * ColecaoRendAcmXmlModel type, bound to colecaoRendAcmTitular and colecaoRendAcmDependente.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado
{
    public class RendAcumXmlModel
    {
        [XmlAttribute("totalRendRecebAcumuladamente")]
        public string TotalRendRecebAcumuladamente { get; set; }

        [XmlElement("colecaoRendAcmTitular")]
        public ColecaoRendAcmXmlModel ColecaoRendAcmTitular { get; set; }

        [XmlElement("colecaoRendAcmDependente")]
        public ColecaoRendAcmXmlModel ColecaoRendAcmDependente { get; set; }
    }

}
