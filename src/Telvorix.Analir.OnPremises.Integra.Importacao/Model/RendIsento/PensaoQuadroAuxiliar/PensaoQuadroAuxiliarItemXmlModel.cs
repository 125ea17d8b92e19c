/*
 * Binds one pension item element, keeping its five attributes (valor, valor13Salario, valorTotal,
 * valorPrevidenciaOficial, tipoBeneficiario) as unparsed strings, with nothing here checking them
 * against one another.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.PensaoQuadroAuxiliar
{
    public class PensaoQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
        [XmlAttribute(AttributeName = "valor13Salario")]
        public string Valor13Salario { get; set; }
        [XmlAttribute(AttributeName = "valorTotal")]
        public string ValorTotal { get; set; }
        [XmlAttribute(AttributeName = "valorPrevidenciaOficial")]
        public string ValorPrevidenciaOficial { get; set; }
        [XmlAttribute(AttributeName = "tipoBeneficiario")]
        public string TipoBeneficiario { get; set; }
    }
}
