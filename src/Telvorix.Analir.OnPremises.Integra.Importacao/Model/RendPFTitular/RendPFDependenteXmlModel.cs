/*
 * Holds one dependent entry read from XML. It keeps the cpf attribute and an array of rendimentos
 * elements, and adds the rent, foreign and other totals across that array.
 */
using System.Linq;
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPFTitular
{
    public class ItemRendPFDependenteItemXmlModel
    {
        [XmlAttribute(AttributeName = "cpf")]
        public string Cpf { get; set; }

        [XmlElement(ElementName = "rendimentos")]
        public MesesRendPFDependenteRendimentosXmlModel[] Rendimentos { get; set; }

        /// <summary>
        /// Each totalizer returns null when Rendimentos is null, and returns 0 when Rendimentos is
        /// an empty array, because Sum over no elements yields zero.
        /// </summary>
        public decimal? CalculaTotalizadorAluguelItem()
        {
            return Rendimentos?.Sum(x => x.TotalAluguel);
        }

        public decimal? CalculaTotalizadorExteriorItem()
        {
            return Rendimentos?.Sum(x => x.TotalExterior);
        }

        public decimal? CalculaTotalizadorOutrosItem()
        {
            return Rendimentos?.Sum(x => x.TotalOutros);
        }
    }
}
