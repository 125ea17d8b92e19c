/*
 * Models the exclusive-taxation income section and its two auxiliary tables. Item values go
 * through TreatDecimalValue and are parsed as pt-BR numbers. Each table sums its items into a
 * total, and RendTribExclusivaXmlModel adds DecimoTerceiro, the Outros table total and the
 * applications table total. The totals have getters only, so they are computed from the current
 * items on every read and never stored.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendTribExclusiva;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendTribExclusiva
{
    public class OutrosQuadroAuxXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais
        {
            get
            {
                return CalculaTotalizador();
            }
        }

        [XmlElement("item")]
        public RendTribExclusivaItemXmlModel[] RendTribExclusivaItems { get; set; }

        /// <summary>
        /// Returns null when there are no items; otherwise it returns the decimal sum, formatted
        /// with the current culture because ToString gets no culture.
        /// </summary>
        private string CalculaTotalizador()
        {
            if (RendTribExclusivaItems == null)
                return null;

            return RendTribExclusivaItems.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"))).ToString();
        }
    }

    public class RendAplicacoesQuadroAuxiliarItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }

    public class RendAplicacoesQuadroAuxiliarXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Total
        {
            get
            {
                return CalculaTotalizador();
            }
        }

        [XmlElement("item")]
        public RendAplicacoesQuadroAuxiliarItemXmlModel[] RendAplicacoesQuadroAuxiliarItems { get; set; }

        /// <summary>
        /// Same rule as the Outros table: null without items, else the sum of every item's Valor.
        /// </summary>
        private string CalculaTotalizador()
        {
            if (RendAplicacoesQuadroAuxiliarItems == null)
                return null;

            return RendAplicacoesQuadroAuxiliarItems.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"))).ToString();
        }
    }

    public class RendTribExclusivaItemXmlModel
    {
        [XmlAttribute(AttributeName = "valor")]
        public string Valor { get; set; }
    }

    public class RendTribExclusivaXmlModel
    {
        [XmlAttribute(AttributeName = "outros")]
        public string Outros
        {
            get
            {
                // Null when the outrosQuadroAuxiliar element is absent.
                return OutrosQuadroAux?.Totais;
            }
        }

        [XmlAttribute(AttributeName = "decimoTerceiro")]
        public string DecimoTerceiro { get; set; }

        [XmlAttribute(AttributeName = "total")]
        public string Total
        {
            get
            {
                return CalcularTotalizador();
            }
        }

        [XmlElement("outrosQuadroAuxiliar")]
        public OutrosQuadroAuxXmlModel OutrosQuadroAux { get; set; }

        [XmlElement("rendAplicacoesQuadroAuxiliar")]
        public RendAplicacoesQuadroAuxiliarXmlModel RendAplicacoesQuadroAuxiliar { get; set; }

        /// <summary>
        /// Adds the three parts. A missing applications table makes the null-conditional chain
        /// yield null, which Convert.ToDecimal turns into 0. If the parsed parts are 1000, 250.50
        /// and 0, Total is 1250.50 in the current culture's format.
        /// </summary>
        private string CalcularTotalizador()
        {
            return (Convert.ToDecimal(DecimoTerceiro.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR")) + Convert.ToDecimal(Outros.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR")) + Convert.ToDecimal(RendAplicacoesQuadroAuxiliar?.Total.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"))).ToString();
        }
    }
}
