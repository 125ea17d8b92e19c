/*
 * XML-bound asset section with text attributes for totals and counters, plus the repeated item
 * elements. Its methods compute the totals from the items. The sums parse each item's text through
 * TreatDecimalValue under pt-BR and return null when no items were read, while the count returns 0
 * in that case.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Globalization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.Bens
{
    public class BensXmlModel
    {
        [XmlAttribute("tipoItens")]
        public string TipoItens { get; set; }

        [XmlAttribute("totalExercicioAnterior")]
        public string TotalExercicioAnterior { get; set; }

        [XmlAttribute("totalExercicioAtual")]
        public string TotalExercicioAtual { get; set; }

        [XmlAttribute("totalItens")]
        public string TotalItens { get; set; }

        [XmlAttribute("ultimoIndiceGerado")]
        public string UltimoIndiceGerado { get; set; }

        [XmlElement("item")]
        public BensItemXmlModel[] BensItem { get; set; }

        public decimal? CalculoTotalizadorExercicioAnterior()
        {
            // For example, items "1.000,00" and "250.5" sum to 1250.5. A null value adds zero.
            return BensItem?.Sum(x => Convert.ToDecimal(x.ValorExercicioAnterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? CalculoTotalizadorExercicioAtual()
        {
            return BensItem?.Sum(x => Convert.ToDecimal(x.ValorExercicioAtual.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public int CalculoTotaisBensInformados()
        {
            return BensItem?.Count() ?? 0;
        }
    }
}
