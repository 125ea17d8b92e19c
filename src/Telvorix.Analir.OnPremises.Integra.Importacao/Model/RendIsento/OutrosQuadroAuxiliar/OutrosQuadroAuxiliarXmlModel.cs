/*
 * Binds this auxiliary table's "totais" attribute and "item" children. SomarValor recomputes the
 * total by parsing each valor with pt-BR rules; it returns null when no array is set and 0 when
 * the array is empty.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.OutrosQuadroAuxiliar
{
    public class OutrosQuadroAuxiliarXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }

        [XmlElement(ElementName = "item")]
        public OutrosQuadroAuxiliarItemXmlModel[] OutrosQuadroAuxiliarItems { get; set; }

        public decimal? SomarValor()
        {
            return OutrosQuadroAuxiliarItems?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
