/*
 * Binds the pension auxiliary table's totals and items from XML as text. The Somar methods
 * recompute sums from the items with pt-BR parsing: one sums every item's value, and two sum the
 * official pension contribution split by beneficiary type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento.PensaoQuadroAuxiliar
{
    public class PensaoQuadroAuxiliarXmlModel
    {
        [XmlAttribute(AttributeName = "totais")]
        public string Totais { get; set; }

        [XmlAttribute(AttributeName = "totalRendimento")]
        public string TotalRendimento { get; set; }

        [XmlAttribute(AttributeName = "totalPrevidenciaOficialTitular")]
        public string TotalPrevidenciaOficialTitular { get; set; }

        /// <summary>
        /// With no XmlAttribute, XmlSerializer maps this as a child element named after the
        /// property, not as an attribute.
        /// </summary>
        public string TotalPrevidenciaOficialDependentes { get; set; }

        [XmlElement(ElementName = "item")]
        public PensaoQuadroAuxiliarItemXmlModel[] PensaoQuadroAuxiliarItem { get; set; }

        public decimal? SomarValor()
        {
            return PensaoQuadroAuxiliarItem?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }

        /// <summary>
        /// Only items whose TipoBeneficiario is exactly "Titular" are summed. Items with any other
        /// text fall outside both this sum and the "Dependente" sum, yet all of them count in
        /// SomarValor.
        /// </summary>
        public decimal? SomarValorPrevidenciaOficialTit()
        {
            return PensaoQuadroAuxiliarItem?.Where(x => x.TipoBeneficiario == "Titular")
                .Sum(x => Convert.ToDecimal(x.ValorPrevidenciaOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }        

        public decimal? SomarValorPrevidenciaOficialDepend()
        {
            return PensaoQuadroAuxiliarItem?.Where(x => x.TipoBeneficiario == "Dependente")
                .Sum(x => Convert.ToDecimal(x.ValorPrevidenciaOficial.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
