/*
 * One LucroRecebido entry, with its amount kept as text from "valor".
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.LucroRecebido
{
    public class LucroRecebidoItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }
}
