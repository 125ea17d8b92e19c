/*
 * Binds one month element's alugueis, exterior and outros attributes as unparsed strings, which
 * the monthly totalling methods parse with pt-BR culture.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPFTitular
{
    public class RendPFMesXmlModel
    {
        [XmlAttribute(AttributeName = "alugueis")]
        public string Aluguel { get; set; }
        [XmlAttribute(AttributeName = "exterior")]
        public string Exterior { get; set; }
        [XmlAttribute(AttributeName = "outros")]
        public string Outros { get; set; }
    }
}
