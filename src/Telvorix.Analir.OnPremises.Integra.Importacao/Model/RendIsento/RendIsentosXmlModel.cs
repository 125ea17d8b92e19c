/*
 * Maps the exempt-income section, whose six child elements are each a table with its own totais
 * attribute, and exposes seven read-only attributes built from those totals. Each per-table
 * attribute getter delegates to a Somar method that returns the child's totais string unchanged.
 * The grand total therefore adds the totals as stored in the XML rather than re-summing items.
 * Every child object must be set before any of these getters run.
 */
using System.Globalization;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.Indenizacao;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.LucroRecebido;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.OutrosQuadroAuxiliar;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.PensaoQuadroAuxiliar;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.RendSocio;
using static Telvorix.Analir.OnPremises.Integra.Importacao.Extensions.StringExtension;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento
{
    public class RendIsentosXmlModel
    {
        [XmlElement(ElementName = "parcIsentaAposentadoriaQuadroAuxiliar")]
        public ParcIsentaAposQuadroAuxXmlModel ParcIsentaAposentadoriaQuadroAuxiliar { get; set; }
        [XmlElement(ElementName = "lucroRecebidoQuadroAuxiliar")]
        public LucroRecebidoXmlModel LucroRecebidoQuadroAuxiliar { get; set; }
        [XmlElement(ElementName = "rendSocioQuadroAuxiliar")]
        public RendSocioQuadroAuxiliarXmlModel RendSocioQuadroAuxiliar { get; set; }
        [XmlElement(ElementName = "indenizacoesQuadroAuxiliar")]
        public IndenizacaoQuadroAuxiliarXmlModel IndenizacaoQuadroAuxiliar { get; set; }
        [XmlElement(ElementName = "pensaoQuadroAuxiliar")]
        public PensaoQuadroAuxiliarXmlModel PensaoQuadroAuxiliar { get; set; }
        [XmlElement(ElementName = "outrosQuadroAuxiliar")]
        public OutrosQuadroAuxiliarXmlModel OutrosQuadroAuxiliar { get; set; }
        /// <summary>
        /// Has no setter, so deserializing cannot store an incoming parcIsentaAposentadoria
        /// attribute, and the value is taken from the child table each time it is read.
        /// </summary>
        [XmlAttribute(AttributeName = "parcIsentaAposentadoria")]
        public string ParcIsentaAposentadoria { get { return SomarParcIsentaAposentadoria(); } }
        [XmlAttribute(AttributeName = "lucroRecebido")]
        public string LucroRecebido { get { return SomarLucroRecebido(); } }
        [XmlAttribute(AttributeName = "rendSocio")]
        public string RendimentoSocio { get { return SomarRendSocio(); } }
        [XmlAttribute(AttributeName = "indenizacoes")]
        public string Indenizacoes { get { return SomarIndenizacao(); } }
        [XmlAttribute(AttributeName = "pensao")]
        public string Pensao { get { return SomarPensao(); } }
        /// <summary>
        /// Reading Total reads all six per-table properties, so it needs every child element
        /// present.
        /// </summary>
        [XmlAttribute("total")]
        public string Total { get { return SomarTotalizador(); } }
        [XmlAttribute(AttributeName = "outros")]
        public string Outros { get { return SomarOutros(); } }

        /// <summary>
        /// Parses each of the six totals with CastStringToDecimal, adds them and formats the sum
        /// with pt-BR, whose decimal separator is a comma. For example, totals of 100, 50, 0, 0,
        /// 25.5 and 0 give "175,5".
        /// </summary>
        public string SomarTotalizador()
          => (ParcIsentaAposentadoria.CastStringToDecimal() +
              LucroRecebido.CastStringToDecimal() +
              RendimentoSocio.CastStringToDecimal() +
              Indenizacoes.CastStringToDecimal() +
              Pensao.CastStringToDecimal() +
              Outros.CastStringToDecimal()).ToString(CultureInfo.GetCultureInfo("pt-BR"));

        /// <summary>
        /// Each Somar method dereferences its child without a null check, so a missing element
        /// makes the matching getter throw NullReferenceException.
        /// </summary>
        public string SomarPensao() => PensaoQuadroAuxiliar.Totais;
        public string SomarOutros() => OutrosQuadroAuxiliar.Totais;
        public string SomarParcIsentaAposentadoria() => ParcIsentaAposentadoriaQuadroAuxiliar.Totais;
        public string SomarIndenizacao() => IndenizacaoQuadroAuxiliar.Totais;
        public string SomarLucroRecebido() => LucroRecebidoQuadroAuxiliar.Totais;

        public string SomarRendSocio() => RendSocioQuadroAuxiliar.Totais;

    }
}
