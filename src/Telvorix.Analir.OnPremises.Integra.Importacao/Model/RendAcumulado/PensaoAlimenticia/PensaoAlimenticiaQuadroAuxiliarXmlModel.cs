/*
 * Holds the item array and exposes Totais, which is recomputed on every read. It sums each Valor
 * through TreatDecimalValue under pt-BR and reformats the sum the same way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado.PensaoAlimenticia
{
    public class PensaoAlimenticiaQuadroAuxiliarXmlModel
    {
        public string Totais
        {
            // With no items the sum is null and its ToString is empty, so Totais comes back as
            // zero text.
            get { return SomarPensaoAlimenticia().ToString().TreatDecimalValue(); }
        }

        public PensaoAlimenticiaQuadroAuxiliarItemXmlModel[] PensaoAlimenticiaQuadroAuxiliarItems
        {
            get;
            set;
        }

        private decimal? SomarPensaoAlimenticia()
        {
            return PensaoAlimenticiaQuadroAuxiliarItems?.Sum(x => Convert.ToDecimal(x.Valor.TreatDecimalValue(), CultureInfo.GetCultureInfo("pt-BR")));
        }
    }
}
