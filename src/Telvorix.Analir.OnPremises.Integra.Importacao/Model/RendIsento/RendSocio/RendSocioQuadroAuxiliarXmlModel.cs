/*
 * Binds a table's totais attribute and its item elements, and can sum the items' valor strings as
 * pt-BR decimals without touching totais.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.RendSocio
{
    public class RendSocioQuadroAuxiliarXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }
        [XmlElement("item")]
        public RendSocioQuadroAuxiliarItemXmlModel[] RendSocioQuadroAuxiliarItem { get; set; }
        /// <summary>
        /// Returns null when the item array is absent, and an empty array gives 0.
        /// </summary>
        public decimal? SomarValor()
            => RendSocioQuadroAuxiliarItem
            ?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));

    }
}
