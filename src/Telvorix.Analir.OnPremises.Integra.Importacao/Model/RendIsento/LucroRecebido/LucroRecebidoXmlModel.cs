/*
 * Binds the LucroRecebido table's "totais" attribute and its "item" children. SomarValor parses
 * each item's valor with pt-BR rules and adds them, returning null when no array is set.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.LucroRecebido
{
    public class LucroRecebidoXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }

        [XmlElement(ElementName = "item")]
        public LucroRecebidoItemXmlModel[] LucroRecebidoItem { get; set; }

        public decimal? SomarValor()
        {
            return LucroRecebidoItem?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
