/*
 * One XML asset item holding the valorExercicioAnterior and valorExercicioAtual attribute text
 * unparsed. BensXmlModel sums these values.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.Bens
{
    public class BensItemXmlModel
    {
        [XmlAttribute("valorExercicioAnterior")]
        public string ValorExercicioAnterior { get; set; }
        
        [XmlAttribute("valorExercicioAtual")]
        public string ValorExercicioAtual { get; set; }
    }
}
