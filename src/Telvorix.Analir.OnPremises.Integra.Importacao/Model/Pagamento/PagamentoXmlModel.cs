/*
 * Maps the payments section of the declaration XML for XmlSerializer: its attributes become string
 * totals and each item element becomes a PagamentoItemXmlModel. Two helpers add up item amounts,
 * passing each string through TreatDecimalValue and then parsing it as a pt-BR number, where the
 * comma is the decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.Pagamento
{
    public class PagamentoItemXmlModel
    {
        [XmlAttribute(AttributeName = "tipo")]
        public string Tipo { get; set; }

        [XmlAttribute(AttributeName = "parcelaNaoDedutivel")]
        public string ParcelaNaoDedutivel { get; set; }

        [XmlAttribute(AttributeName = "valorPago")]
        public string ValorPago { get; set; }

        [XmlAttribute(AttributeName = "nomeBeneficiario")]
        public string NomeBeneficiario { get; set; }

        [XmlAttribute(AttributeName = "dependenteOuAlimentando")]
        public string DependenteOuAlimentando { get; set; }

        [XmlAttribute(AttributeName = "niBeneficiario")]
        public string NiBeneficiario { get; set; }

        [XmlAttribute(AttributeName = "codigo")]
        public string Codigo { get; set; }
    }

    public class PagamentoXmlModel
    {
        [XmlAttribute(AttributeName = "totalContribEmpregadoDomestico")]
        public string TotalContribEmpregadoDomestico { get; set; }

        [XmlAttribute(AttributeName = "totalContribuicaoPreviPrivada")]
        public string TotalContribuicaoPreviPrivada { get; set; }

        [XmlAttribute(AttributeName = "totalContribuicaoFunpresp")]
        public string TotalContribuicaoFunpresp { get; set; }

        [XmlAttribute(AttributeName = "totalDeducoesInstrucao")]
        public string TotalDeducoesInstrucao { get; set; }

        [XmlAttribute(AttributeName = "totalDespesasMedicas")]
        public string TotalDespesasMedicas { get; set; }

        [XmlAttribute(AttributeName = "totalPensao")]
        public string TotalPensao { get; set; }

        [XmlAttribute(AttributeName = "totalPensaoCartoral")]
        public string TotalPensaoCartoral { get; set; }

        /// <summary>
        /// XmlSerializer fills this from the repeated item elements under the payments element.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public PagamentoItemXmlModel[] PagamentoItem { get; set; }

        /// <summary>
        /// Sums ValorPago minus ParcelaNaoDedutivel for each item; a null sequence gives null and
        /// an empty one gives 0. If TreatDecimalValue yields "100,50" and "30,00" for an item,
        /// pt-BR parsing gives 100.50 and 30.00, so that item adds 70.50.
        /// </summary>
        public decimal? CalculoTotalizadorPadrao(IEnumerable<PagamentoItemXmlModel> pagamentoItem)
        {
            if (pagamentoItem == null)
                return null;

            return pagamentoItem.Sum(x => Convert.ToDecimal(x.ValorPago.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR")) - (Convert.ToDecimal(x.ParcelaNaoDedutivel.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"))));
        }

        /// <summary>
        /// Same parsing as above but sums ValorPago only, so that same item adds 100.50; the
        /// sequence is passed in rather than read from PagamentoItem.
        /// </summary>
        public decimal? CalculoValorPago(IEnumerable<PagamentoItemXmlModel> pagamentoItem)
        {
            if (pagamentoItem == null)
                return null;

            return pagamentoItem.Sum(x => Convert.ToDecimal(x.ValorPago.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
