/*
 * Copies totals from a computed tax model onto attributes of the exclusive-taxation elements in an
 * XML document. AtualizaTotalizador runs three updates in order: first the auxiliary-applications
 * subtotal, then the other-items subtotal, then the main element's "outros", "total" and
 * thirteenth-salary attributes. The main total is rebuilt from the model, not read back from the
 * attributes just written. Each step catches TreatException and logs it, so a failure in one step
 * does not stop the next.
 */
using System;
using System.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;
using System.Xml.Linq;
namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class RendTributExclusivaService : Singleton<RendTributExclusivaService>
    {
        public void AtualizaTotalizador(ReceitaXmlModel modelCalculo, XElement docLocal)
        {
            try
            {
                AtualizarTotalizadorQuadroAuxiliar(modelCalculo, docLocal);
                AtualizarTotalizadorOutrosQuadro(modelCalculo, docLocal);
                AtualizarTotalizadorPrincipal(modelCalculo, docLocal);
            }
            catch (TreatException ex)
            {
                // Logs which calculation failed, then passes the exclusive-taxation section of the
                // model along with the exception details.
                Log.Create(EnumTipoLog.Info, $"Calculo RendTributExclusiva AtualizaTotalizador()");
                ex.LogException(modelCalculo.RendTribExclusiva);
            }
        }

        private void AtualizarTotalizadorQuadroAuxiliar(ReceitaXmlModel modelCalculo, XElement docLocal)
        {
            try
            {
                // The element only counts when its parent is the exclusive-taxation element, so
                // elements of the same name elsewhere are ignored. The match uses LocalName, so
                // any namespace is disregarded.
                var element = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendAplicacoesQuadroAuxiliar"
                && x.Parent.Name.LocalName == "rendTributacaoExclusiva");
                if (element is null)
                    return;
                // A null anywhere in the chain passes null, which makes SetAttributeValue remove
                // "totais" instead of writing an empty value.
                element.SetAttributeValue((XName)"totais", modelCalculo?.RendTribExclusiva?.RendAplicacoesQuadroAuxiliar?.Total?.ToString().TreatDecimalValue());
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, $"Calculo RendTributExclusiva AtualizarTotalizadorQuadroAuxiliar()");
                ex.LogException(modelCalculo.RendTribExclusiva);
            }
        }
        private void AtualizarTotalizadorOutrosQuadro(ReceitaXmlModel modelCalculo, XElement docLocal)
        {
            try
            {
                var element = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "outrosQuadroAuxiliar"
                && x.Parent.Name.LocalName == "rendTributacaoExclusiva");
                if (element is null)
                    return;
                element.SetAttributeValue((XName)"totais", modelCalculo?.RendTribExclusiva?.OutrosQuadroAux?.Totais?.ToString().TreatDecimalValue());
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, $"Calculo RendTributExclusiva AtualizarTotalizadorOutrosQuadro()");
                ex.LogException(modelCalculo.RendTribExclusiva);
            }
        }
        private void AtualizarTotalizadorPrincipal(ReceitaXmlModel modelCalculo, XElement docLocal)
        {
            try
            {
                // This takes the first matching descendant anywhere in the tree. Descendants never
                // returns docLocal itself.
                var element = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendTributacaoExclusiva");
                if (element is not null)
                    element.SetAttributeValue((XName)"outros", modelCalculo?.RendTribExclusiva?.Outros?.ToString().TreatDecimalValue());

                // Stays 0 when the model or its Outros value is null, so the sum below still
                // works.
                decimal outros = default;
                if (modelCalculo != null && modelCalculo.RendTribExclusiva?.Outros != null)
                    outros = Convert.ToDecimal(modelCalculo?.RendTribExclusiva?.Outros);

                // A null sum falls back to 0. Without this, decimal? addition would yield null,
                // and Convert.ToDecimal(null) would collapse the whole total to 0.
                decimal? soma13TitularAux = modelCalculo?.RendaPJXml?.ColecaoRendPJTitularXml?.SomaDecimaTerceiro() is not null ?
                    modelCalculo?.RendaPJXml?.ColecaoRendPJTitularXml?.SomaDecimaTerceiro() : 0;

                decimal? soma13DependenteAux = modelCalculo?.RendaPJXml?.ColecaoRendPJDependente?.SomaDecimaTerceiro() is not null ?
                    modelCalculo?.RendaPJXml?.ColecaoRendPJDependente?.SomaDecimaTerceiro() : 0;

                // The auxiliary total is parsed as pt-BR, which uses a comma as the decimal
                // separator. A null string converts to 0. Example: outros 100 plus "50,00" gives
                // 150; a holder thirteenth of 30 and a dependents' thirteenth of 20 then give 200.
                decimal total = outros + Convert.ToDecimal(modelCalculo?.RendTribExclusiva?.RendAplicacoesQuadroAuxiliar?.Total.TreatDecimalValue(), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
                decimal? soma = total + soma13TitularAux;
                decimal? total2 = soma + soma13DependenteAux;

                // total2 cannot be null here, because both thirteenth sums were defaulted to 0
                // above.
                total = Convert.ToDecimal(total2);

                var totalString = total.ToString().TreatDecimalValue();
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendTributacaoExclusiva")
                 ?.SetAttributeValue((XName)"total", totalString.ToString());

                var element13TitularAux = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendTributacaoExclusiva");
                if (element13TitularAux is null)
                    return;

                // This writes the raw sum, not the 0 fallback, so a missing holder collection
                // removes the attribute.
                element13TitularAux.SetAttributeValue((XName)"decimoTerceiro", modelCalculo?.RendaPJXml?.ColecaoRendPJTitularXml?.SomaDecimaTerceiro().ToString().TreatDecimalValue());

                var element13DependenteAux = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendTributacaoExclusiva");
                if (element13DependenteAux is null)
                    return;

                element13DependenteAux.SetAttributeValue((XName)"decimoTerceiroDependentes", modelCalculo?.RendaPJXml?.ColecaoRendPJDependente?.SomaDecimaTerceiro().ToString().TreatDecimalValue());
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, $"Calculo RendTributExclusiva AtualizarTotalizadorPrincipal()");
                ex.LogException(modelCalculo.RendTribExclusiva);
            }
        }
    }
}
