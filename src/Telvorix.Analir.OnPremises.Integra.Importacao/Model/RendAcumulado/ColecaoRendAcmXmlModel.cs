/*
 * Binds a collection of accumulated-income items together with the totals attributes stored in the
 * XML, all kept as text. The Somar methods recompute those totals from the items and do not read
 * the stored strings. Each method cleans a per-item string with TreatDecimalValue and parses it
 * with pt-BR rules, so "1.234,56" becomes 1234.56. Some methods sum every item, and others keep
 * only OpcaoTributacao "E" or "A". The comparison is exact and case-sensitive, so an item with any
 * other option counts only in the unfiltered sums.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado
{
    public class ColecaoRendAcmXmlModel
    {
        [XmlAttribute(AttributeName = "totaisRendRecebidos")]
        public string TotaisRendRecebidos { get; set; }

        [XmlAttribute(AttributeName = "totaisImpostoRetidoFonte")]
        public string TotaisImpostoRetidoFonte { get; set; }

        [XmlAttribute(AttributeName = "totaisContribuicaoPrevOficial")]
        public string TotaisContribuicaoPrevOficial { get; set; }
        
        [XmlAttribute(AttributeName = "totaisRendRecebidosExclusiva")]
        public string TotaisRendRecebidosExclusiva { get; set; }

        [XmlAttribute(AttributeName = "totaisRendRecebidosAjuste")]
        public string TotaisRendRecebidosAjuste { get; set; }
        
        [XmlAttribute(AttributeName = "totaisContribuicaoPrevOficialExclusiva")]
        public string TotaisContribuicaoPrevOficialExclusiva { get; set; }
        
        [XmlAttribute(AttributeName = "totaisContribuicaoPrevOficialAjuste")]
        public string TotaisContribuicaoPrevOficialAjuste { get; set; }

        [XmlAttribute(AttributeName = "totaisImpostoDevidoRRA")]
        public string TotaisImpostoDevidoRRA { get; set; }

        [XmlAttribute(AttributeName = "totaisImpostoRetidoFonteExclusiva")]
        public string TotaisImpostoRetidoFonteExclusiva { get; set; }

        [XmlAttribute(AttributeName = "totaisImpostoRetidoFonteAjuste")]
        public string TotaisImpostoRetidoFonteAjuste { get; set; }

        [XmlAttribute(AttributeName = "totaisPensaoAlimenticia")]
        public string TotaisPensaoAlimenticia { get; set; }

        [XmlAttribute(AttributeName = "totaisPensaoAlimenticiaExclusiva")]
        public string TotaisPensaoAlimenticiaExclusiva { get; set; }

        [XmlAttribute(AttributeName = "totaisPensaoAlimenticiaAjuste")]
        public string TotaisPensaoAlimenticiaAjuste { get; set; }

        /// <summary>
        /// Repeated "item" children directly under this element fill the array; no wrapper element
        /// is expected.
        /// </summary>
        [XmlElement("item")]
        public ColecaoRendAcmItemXmlModel[] ColecaoRendAcmItems { get; set; }

        /// <summary>
        /// Uses the computed RendRecebidos, so "E" items include their exempt part. For example, an
        /// "E" item (informed 1000,00, exempt 200,00) plus an "A" item (500,00) gives 1700. Like
        /// every Somar method, it returns null when the array is null and 0 when it is empty.
        /// </summary>
        public decimal? SomarValorRendRecebido()
        {
            return ColecaoRendAcmItems?
                .Sum(x => Convert.ToDecimal(x.RendRecebidos.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarImpostoRetidoFonte()
        {
            return ColecaoRendAcmItems?.Sum(x => Convert.ToDecimal(x.ImpostoRetidoFonte.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarContribuicaoPrevOficial()
        {
            return ColecaoRendAcmItems?.Sum(x => Convert.ToDecimal(x.ContribuicaoPrevOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Same per-item values as SomarValorRendRecebido but restricted to "E"; in the example
        /// above this gives 1200.
        /// </summary>
        public decimal? SomarRendimentoRecebidoExclusivo()
        {
            return ColecaoRendAcmItems?
                .Where(x => x.OpcaoTributacao == "E")
                .Sum(x => Convert.ToDecimal(x.RendRecebidos.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Restricted to "A"; these items carry only the informed amount, so the example gives 500.
        /// </summary>
        public decimal? SomarRendimentoRecebidoAjuste()
        {
            return ColecaoRendAcmItems?
                .Where(x => x.OpcaoTributacao == "A")
                .Sum(x => Convert.ToDecimal(x.RendRecebidos.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarContribuicaoProvOficialExclusiva()
        {
            return ColecaoRendAcmItems?
                .Where(x => x.OpcaoTributacao == "E")
                .Sum(x => Convert.ToDecimal(x.ContribuicaoPrevOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarContribuicaoProvOficialAjuste()
        {
            return ColecaoRendAcmItems?
                .Where(x => x.OpcaoTributacao == "A")
                .Sum(x => Convert.ToDecimal(x.ContribuicaoPrevOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarImpostoDevidoRRA()
        {
            return ColecaoRendAcmItems?.Sum(x => Convert.ToDecimal(x.ImpostoDevidoRRA.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarImpostoRetidoFonteExclusiva()
        {
            return ColecaoRendAcmItems?.Where(x => x.OpcaoTributacao == "E")
                .Sum(x => Convert.ToDecimal(x.ImpostoRetidoFonte.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarImpostoRetidoFonteAjuste()
        {
            return ColecaoRendAcmItems?.Where(x => x.OpcaoTributacao == "A")
                .Sum(x => Convert.ToDecimal(x.ImpostoRetidoFonte.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Each item's value comes from its nested auxiliary table's Totais string, not from an
        /// attribute on the item.
        /// </summary>
        public decimal? SomarPensaoAlimenticia()
        {
            return ColecaoRendAcmItems?.Sum(x => Convert.ToDecimal(x.PensaoAlimenticia.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarPensaoAlimenticiaExclusiva()
        {
            return ColecaoRendAcmItems?.Where(x => x.OpcaoTributacao == "E")
                .Sum(x => Convert.ToDecimal(x.PensaoAlimenticia.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        public decimal? SomarPensaoAlimenticiaAjuste()
        {
            return ColecaoRendAcmItems?.Where(x => x.OpcaoTributacao == "A")
                .Sum(x => Convert.ToDecimal(x.PensaoAlimenticia.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Only "A" items are summed here; for "E" items the exempt part is already folded into
        /// RendRecebidos.
        /// </summary>
        public decimal? SomarParcIsenta65Anual()
        {
            return ColecaoRendAcmItems?.Where(x => x.OpcaoTributacao == "A")
                .Sum(x => Convert.ToDecimal(x.ParcIsenta65Anos.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
