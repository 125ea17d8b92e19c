/*
 * Describes the root classe element of the declaration XML in its namespace. Each income, payment,
 * asset and accumulated-income section maps to its own model, so XmlSerializer can read the whole
 * file into one object. A section missing from the XML leaves its property null.
 */
using System;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Bens;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Pagamento;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPFTitular;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPJ;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendTribExclusiva;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model
{
    [Serializable]
    [XmlRoot("classe", Namespace = "http://www.receita.fazenda.gov.br/declaracao")]
    public class ReceitaXmlModel
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object.
        /// </summary>
        public ReceitaXmlModel() { }

        /// <summary>
        /// A public field rather than a property; XmlSerializer maps public fields the same way.
        /// </summary>
        [XmlAttribute("classeJava")]
        public string ClasseJava;

        [XmlAttribute("dataHoraSalvamento")]
        public string DataHoraSalvamento { get; set; }

        [XmlElement("rendPJ")]
        public RendaPJXmlModel RendaPJXml { get; set; }

        [XmlElement("rendPFTitular")]
        public RendaPFXmlModel RendaPFTitularXml { get; set; }

        [XmlElement("rendPFDependente")]
        public RendPFDependenteXmlModel RendaPFDependenteXml { get; set; }

        [XmlElement("rendIsentos")]
        public RendIsentosXmlModel RendIsentosXmlModel { get; set; }

        [XmlElement("pagamentos")]
        public PagamentoXmlModel Pagamento { get; set; }

        [XmlElement("bens")]
        public BensXmlModel Bens { get; set; }

        [XmlElement("rendAcm")]
        public RendAcumXmlModel RendRecebidoAcumulado { get; set; }

        [XmlElement("rendTributacaoExclusiva")]
        public RendTribExclusivaXmlModel RendTribExclusiva { get; set; }
    }
}
