/*
 * Models alugueis, exterior and outros amounts, first month by month and then across a list of
 * items. MesesRendPFDependenteRendimentosXmlModel binds twelve month elements, each a
 * RendPFMesXmlModel of three string attributes. Each of its total properties sums one attribute
 * across all months as pt-BR decimals. RendPFDependenteXmlModel binds repeated item elements and
 * totals them by calling each item's own calculation methods. All totals are recomputed from the
 * bound strings on every read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendPFTitular
{
    public class MesesRendPFDependenteRendimentosXmlModel
    {
        /// <summary>
        /// Any month element may be absent, and the totalling methods count a null month as zero.
        /// </summary>
        [XmlElement(ElementName = "janeiro")]
        public RendPFMesXmlModel Janeiro { get; set; }
        [XmlElement(ElementName = "fevereiro")]
        public RendPFMesXmlModel Fevereiro { get; set; }
        [XmlElement(ElementName = "marco")]
        public RendPFMesXmlModel Marco { get; set; }
        [XmlElement(ElementName = "abril")]
        public RendPFMesXmlModel Abril { get; set; }
        [XmlElement(ElementName = "maio")]
        public RendPFMesXmlModel Maio { get; set; }
        [XmlElement(ElementName = "junho")]
        public RendPFMesXmlModel Junho { get; set; }
        [XmlElement(ElementName = "julho")]
        public RendPFMesXmlModel Julho { get; set; }
        [XmlElement(ElementName = "agosto")]
        public RendPFMesXmlModel Agosto { get; set; }
        [XmlElement(ElementName = "setembro")]
        public RendPFMesXmlModel Setembro { get; set; }
        [XmlElement(ElementName = "outubro")]
        public RendPFMesXmlModel Outubro { get; set; }
        [XmlElement(ElementName = "novembro")]
        public RendPFMesXmlModel Novembro { get; set; }
        [XmlElement(ElementName = "dezembro")]
        public RendPFMesXmlModel Dezembro { get; set; }

        /// <summary>
        /// The getter wraps a method that returns a plain decimal, so it never yields null even
        /// though the property type is nullable.
        /// </summary>
        [XmlAttribute(AttributeName = "totalAlugueis")]
        


        public decimal? TotalAluguel { get { return CalcularTotalAluguel(); } }
        [XmlAttribute(AttributeName = "totalExterior")]

        public decimal? TotalExterior { get { return CalcularTotalExterior(); } }
        [XmlAttribute(AttributeName = "totalOutros")]

        public decimal? TotalOutros { get { return CalcularTotalOutros(); } }

        /// <summary>
        /// For an absent month, the null-conditional chain makes the argument null and
        /// Convert.ToDecimal turns null into 0. For a present month, Exterior goes through
        /// TreatDecimalValue and is parsed with pt-BR, where a comma separates decimals. For
        /// example, only janeiro and marco present, parsing to 100.50 and 20, give 120.50. A string
        /// that does not parse throws FormatException.
        /// </summary>
        private decimal CalcularTotalExterior()
            => Convert.ToDecimal(Janeiro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Fevereiro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Marco?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Abril?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Maio?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Junho?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Julho?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Agosto?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Setembro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Outubro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Novembro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Dezembro?.Exterior.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR"));

        /// <summary>
        /// Follows the same month-by-month pattern as CalcularTotalExterior, applied to the
        /// alugueis attribute, so twelve absent months yield 0.
        /// </summary>
        private decimal CalcularTotalAluguel()
            => Convert.ToDecimal(Janeiro?.Aluguel.TreatDecimalValue(),  CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Fevereiro?.Aluguel.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Marco?.Aluguel.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Abril?.Aluguel.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Maio?.Aluguel.TreatDecimalValue(),      CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Junho?.Aluguel.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Julho?.Aluguel.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Agosto?.Aluguel.TreatDecimalValue(),    CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Setembro?.Aluguel.TreatDecimalValue(),  CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Outubro?.Aluguel.TreatDecimalValue(),   CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Novembro?.Aluguel.TreatDecimalValue(),  CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Dezembro?.Aluguel.TreatDecimalValue(),  CultureInfo.GetCultureInfo("pt-BR"));

        /// <summary>
        /// Follows the same pattern for the outros attribute, and because each month is parsed on
        /// its own, one malformed month fails the whole total.
        /// </summary>
        private decimal CalcularTotalOutros()
            => Convert.ToDecimal(Janeiro?.Outros.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Fevereiro?.Outros.TreatDecimalValue(),   CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Marco?.Outros.TreatDecimalValue(),       CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Abril?.Outros.TreatDecimalValue(),       CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Maio?.Outros.TreatDecimalValue(),        CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Junho?.Outros.TreatDecimalValue(),       CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Julho?.Outros.TreatDecimalValue(),       CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Agosto?.Outros.TreatDecimalValue(),      CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Setembro?.Outros.TreatDecimalValue(),    CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Outubro?.Outros.TreatDecimalValue(),     CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Novembro?.Outros.TreatDecimalValue(),    CultureInfo.GetCultureInfo("pt-BR")) +
               Convert.ToDecimal(Dezembro?.Outros.TreatDecimalValue(),    CultureInfo.GetCultureInfo("pt-BR"));
    }


    /// <summary>
    /// Totals across a list of item elements rather than months, each total summing one per-item
    /// calculation over the array.
    /// </summary>
    public class RendPFDependenteXmlModel
    {
        [XmlElement(ElementName = "item")]
        public ItemRendPFDependenteItemXmlModel[] RendaPFDependenteItemXml { get; set; }

        /// <summary>
        /// ToString() here uses the current thread culture rather than pt-BR, so the decimal
        /// separator depends on where the process runs.
        /// </summary>
        [XmlAttribute(AttributeName = "totalAlugueis")]
        public string TotalAluguel { get { return CalcularTotalAluguel().ToString(); } }
        [XmlAttribute(AttributeName = "totalExterior")]
        public string TotalExterior { get { return CalcularTotalExterior().ToString(); } }
        [XmlAttribute(AttributeName = "totalOutros")]
        public string TotalOutros { get { return CalcularTotalOutros().ToString(); } }

        /// <summary>
        /// With no item elements the array is null and the sum stays null, while an empty array
        /// sums to 0. For example, items whose rental totals are 30 and 12.5 give 42.5.
        /// </summary>
        private decimal? CalcularTotalAluguel()
           => RendaPFDependenteItemXml?.Sum(x => x.CalculaTotalizadorAluguelItem());
        private decimal? CalcularTotalExterior()
            => RendaPFDependenteItemXml?.Sum(x => x.CalculaTotalizadorExteriorItem());
        private decimal? CalcularTotalOutros()
            => RendaPFDependenteItemXml?.Sum(x => x.CalculaTotalizadorOutrosItem());


    }
}
