/*
 * Binds one item element's valor attribute as an unparsed string, which
 * RendSocioQuadroAuxiliarXmlModel.SomarValor sums.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.RendSocio
{
    public class RendSocioQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }
}
