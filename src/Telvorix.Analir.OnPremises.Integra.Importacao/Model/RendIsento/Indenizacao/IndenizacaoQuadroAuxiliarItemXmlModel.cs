/*
 * One item of the Indenizacao auxiliary table, with its amount read as text from "valor".
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.Indenizacao
{
    public class IndenizacaoQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }
}
