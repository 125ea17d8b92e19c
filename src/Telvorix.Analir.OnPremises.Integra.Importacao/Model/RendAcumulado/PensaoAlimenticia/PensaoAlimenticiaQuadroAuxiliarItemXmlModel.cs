/*
 * One XML item carrying a single valor attribute as raw text, summed by
 * PensaoAlimenticiaQuadroAuxiliarXmlModel.
 */
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado.PensaoAlimenticia
{
    public class PensaoAlimenticiaQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute("valor")]
        public string Valor { get; set; }
    }
}
