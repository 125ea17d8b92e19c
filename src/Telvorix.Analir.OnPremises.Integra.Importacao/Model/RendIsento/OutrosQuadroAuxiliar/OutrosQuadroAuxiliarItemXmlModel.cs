/*
 * One item of the OutrosQuadroAuxiliar table, with its amount kept as text from "valor".
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.OutrosQuadroAuxiliar
{
    public class OutrosQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }
}
