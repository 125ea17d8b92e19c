/*
 * Binds a table's totais attribute and its repeated item elements, and sums the items' valor
 * strings as pt-BR decimals plus a caller-supplied amount.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento
{
    public class ParcIsentaAposQuadroAuxXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }
        [XmlElement(ElementName = "item")]
        public ParcIsentaAposQuadroAuxItemXmlModel[] ParcIsentaAposQuadroAuxItem { get; set; }

        /// <summary>
        /// Returns null if the item array or the argument is null, and an empty array contributes
        /// 0. For example, items parsing to 100 and 50 with an argument of 10 give 160.
        /// </summary>
        public decimal? SomarValor(decimal? parcIsenta65AnualRendAcm)
            => ParcIsentaAposQuadroAuxItem
                ?.Sum(x => Convert
                .ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR"))) + parcIsenta65AnualRendAcm;
    }
}
