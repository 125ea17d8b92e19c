/*
 * Binds one item element's valor and valor13Salario attributes as raw strings;
 * ParcIsentaAposQuadroAuxXmlModel.SomarValor parses and sums only valor.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento
{
    public class ParcIsentaAposQuadroAuxItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
        [XmlAttribute(AttributeName = "valor13Salario")]
        public string Valor13Salario { get; set; }
    }
}
