/*
 * Holds one item of an accumulated-income collection, with every amount kept as the text read from
 * XML attributes. Two getter-only properties are computed on each read rather than stored.
 * RendRecebidos depends on OpcaoTributacao, ParcIsenta65Anos and RendRecebidosInformado.
 * PensaoAlimenticia is taken from the nested auxiliary table's Totais. The collection model sums
 * these values per item.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado
{
    public class ColecaoRendAcmItemXmlModel
    {
        [XmlAttribute(AttributeName = "rendRecebidos")]
        public string RendRecebidos
        {
            get
            {
                return GetRendRecebidos();
            }
        }

        [XmlAttribute(AttributeName = "pensaoAlimenticia")]
        public string PensaoAlimenticia
        {
            get 
            {
                return GetPensaoAlimenticia();
            }
        }

        [XmlAttribute(AttributeName = "opcaoTributacao")]
        public string OpcaoTributacao { get; set; }

        [XmlAttribute(AttributeName = "rendRecebidosInformado")]
        public string RendRecebidosInformado { get; set; }

        [XmlAttribute(AttributeName = "parcIsenta65Anos")]
        public string ParcIsenta65Anos { get; set; }
        
        [XmlAttribute(AttributeName = "niFontePagadora")]
        public string NiFontePagadora { get; set; }
        
        [XmlAttribute(AttributeName = "impostoRetidoFonte")]
        public string ImpostoRetidoFonte { get; set; }

        [XmlAttribute(AttributeName = "contribuicaoPrevOficial")]
        public string ContribuicaoPrevOficial { get; set; }

        [XmlAttribute(AttributeName = "impostoDevidoRRA")]
        public string ImpostoDevidoRRA { get; set; }

        [XmlElement(ElementName = "pensaoAlimenticiaQuadroAuxiliar")]
        public PensaoAlimenticia.PensaoAlimenticiaQuadroAuxiliarXmlModel PensaoAlimenticiaQuadroAuxiliar { get; set; }

        /// <summary>
        /// With option "E", both strings are cleaned by TreatDecimalValue, parsed with pt-BR rules
        /// (comma as decimal mark) and added. For example, "1000,00" plus "200,00" gives 1200
        /// before the sum is turned back into text by ToString() and cleaned again. Any other
        /// option returns only the cleaned informed amount.
        /// </summary>
        private string GetRendRecebidos()
        {          
            if(OpcaoTributacao == "E")
            {
                return (Convert.ToDecimal(ParcIsenta65Anos.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR"))
                    + Convert.ToDecimal(RendRecebidosInformado.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")))
                    .ToString().TreatDecimalValue();
            }

            return RendRecebidosInformado.TreatDecimalValue();
        }

        /// <summary>
        /// Null when the auxiliary element is absent; otherwise its Totais string, unchanged.
        /// </summary>
        private string GetPensaoAlimenticia()
        {
            return PensaoAlimenticiaQuadroAuxiliar?.Totais;
        }
    }
}
