/*
 * Derives totals and the largest paying source for the RendaPJXml collections, once for
 * ColecaoRendPJTitularXml and once for ColecaoRendPJDependente. CalculaInformeRendimento is the
 * entry point. It runs each private calculation only when that collection's item array was read.
 * Both calculations write their results as strings into the same model they receive. The titular
 * calculation also copies its TotaisDecimoTerceiro into RendTribExclusiva, so that copy depends on
 * the titular sums having just been set.
 */
using System.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class InformeRendimentoService : Singleton<InformeRendimentoService>
    {
        public ReceitaXmlModel CalculaInformeRendimento(ReceitaXmlModel model)
        {
            // RendaPJXml and both collection objects must be present. Only a null item array skips
            // a calculation.
            if (model.RendaPJXml.ColecaoRendPJTitularXml.ItemRendaPJXml != null)
            {
                CalculaRendaPJTitular(model);
            }

            if (model.RendaPJXml.ColecaoRendPJDependente.ItemRendaPJDependente != null)
            {
                CalculaRendaPJDependente(model);
            }

            return model;
        }

        /// <summary>
        /// Calcula Rendimentos no informe PJ do titular
        /// </summary>
        private void CalculaRendaPJTitular(ReceitaXmlModel model)
        {
            try
            {
                // Items are ranked by RendRecebidoPJ parsed through CastStringToDecimal, highest
                // first. For example, "1.500,00" (1500) outranks "900". OrderByDescending is
                // stable, so on a tie the earlier item wins. A value that is not numeric throws
                // FormatException, which the TreatException handler does not catch.
                var maiorFontePagadora = model.RendaPJXml.ColecaoRendPJTitularXml.ItemRendaPJXml.OrderByDescending(y => y.RendRecebidoPJ.CastStringToDecimal()).FirstOrDefault();

                // The item array must hold at least one item. Otherwise FirstOrDefault yields null
                // and reading NIFontePagadora throws.
                model.RendaPJXml.ColecaoRendPJTitularXml.NiMaiorFontePagadora = maiorFontePagadora.NIFontePagadora;
                // The null-conditional leaves a total null when its sum is null. These totals use
                // plain ToString in the current culture, unlike the dependant totals below.
                model.RendaPJXml.ColecaoRendPJTitularXml.TotaisContribuicaoPrevOficial = model.RendaPJXml.ColecaoRendPJTitularXml.SomaContribuicaoPrevOficial()?.ToString();
                model.RendaPJXml.ColecaoRendPJTitularXml.TotaisDecimoTerceiro = model.RendaPJXml.ColecaoRendPJTitularXml.SomaDecimaTerceiro()?.ToString();
                model.RendaPJXml.ColecaoRendPJTitularXml.TotaisImpostoRetidoFonte = model.RendaPJXml.ColecaoRendPJTitularXml.SomaImpostoRetidoFonte()?.ToString();
                model.RendaPJXml.ColecaoRendPJTitularXml.TotaisRendRecebidoPJ = model.RendaPJXml.ColecaoRendPJTitularXml.SomaRecebidoPJ()?.ToString();
                // This must follow the TotaisDecimoTerceiro assignment above, or it would copy the
                // old value.
                model.RendTribExclusiva.DecimoTerceiro = model.RendaPJXml.ColecaoRendPJTitularXml.TotaisDecimoTerceiro;

            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Informe");
                ex.LogException(model.Pagamento);
            }
        }

        /// <summary>
        /// Calcula Rendimentos no informe PJ do dependente
        /// </summary>
        private void CalculaRendaPJDependente(ReceitaXmlModel model)
        {
            try
            {
                var DependentemaiorFontePagadora = model.RendaPJXml.ColecaoRendPJDependente.ItemRendaPJDependente.OrderByDescending(y => y.RendRecebidoPJ.CastStringToDecimal()).FirstOrDefault();

                model.RendaPJXml.ColecaoRendPJDependente.NiMaiorFontePagadora = DependentemaiorFontePagadora.NIFontePagadora;
                // These totals go through TreatDecimalValue, so the printed sum ends up in pt-BR
                // form. For example, "1234.5" becomes "1234,5". A null sum stays null because the
                // null-conditional skips the whole chain.
                model.RendaPJXml.ColecaoRendPJDependente.TotaisContribuicaoPrevOficial = model.RendaPJXml.ColecaoRendPJDependente.SomaContribuicaoPrevOficial()?.ToString().TreatDecimalValue();
                model.RendaPJXml.ColecaoRendPJDependente.TotaisDecimoTerceiro = model.RendaPJXml.ColecaoRendPJDependente.SomaDecimaTerceiro()?.ToString().TreatDecimalValue();
                model.RendaPJXml.ColecaoRendPJDependente.TotaisImpostoRetidoFonte = model.RendaPJXml.ColecaoRendPJDependente.SomaImpostoRetidoFonte()?.ToString().TreatDecimalValue();
                model.RendaPJXml.ColecaoRendPJDependente.TotaisRendRecebidoPJ = model.RendaPJXml.ColecaoRendPJDependente.SomaRecebidoPJ()?.ToString().ToString().TreatDecimalValue();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Informe");
                ex.LogException(model.Pagamento);
            }
        }
    }
}
