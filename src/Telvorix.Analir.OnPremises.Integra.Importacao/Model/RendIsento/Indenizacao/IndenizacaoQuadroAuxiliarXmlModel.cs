/*
 * Binds the Indenizacao table's "totais" attribute and its "item" children. SomarValor recomputes
 * the total from the items, separately from the stored Totais string.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.Indenizacao
{
    public class IndenizacaoQuadroAuxiliarXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }

        [XmlElement(ElementName = "item")]
        public IndenizacaoQuadroAuxiliarItemXmlModel[] IndenizacaoQuadroAuxiliarItem { get; set; }

        /// <summary>
        /// Returns null when no item array is set and 0 for an empty one; each valor is parsed with
        /// pt-BR rules.
        /// </summary>
        public decimal? SomarValor()
        {
            return IndenizacaoQuadroAuxiliarItem?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
