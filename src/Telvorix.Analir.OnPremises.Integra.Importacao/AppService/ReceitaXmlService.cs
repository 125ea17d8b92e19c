/*
 * Copies totals already held in a ReceitaXmlModel back into an XML tree, one section at a time, by
 * overwriting attributes on section elements. AtualizaTotalizador is the only public entry point.
 * It runs ten private steps in a fixed order. Each step finds its section element by local name
 * anywhere under docLocal and writes model values onto it. Most steps skip a section that is
 * absent or has no child elements, and the steps for the two collections of RendRecebidoAcumulado
 * also update each child item. The tree is changed in place; only the last four steps catch
 * TreatException, log it and let the run continue.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    /// <summary>
    /// Holds no fields. All input comes through the arguments of AtualizaTotalizador, and all
    /// output is the changed docLocal.
    /// </summary>
    public class ReceitaXmlService : Singleton<ReceitaXmlService>
    {
        /// <summary>
        /// The model must already hold the totals, because this method only copies them and
        /// computes nothing. The model is read and never written. Only the last four steps catch
        /// TreatException. Any exception from the first six steps leaves this method and skips
        /// every step after it.
        /// </summary>
        public void AtualizaTotalizador(ReceitaXmlModel modelCalculo, XElement docLocal)
        {
            this.AtualizaTotalizadorBensXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorInformeXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorPagamentoXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorLucroRecebidoXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorRendSocioXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorIndenizacaoXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorRendRecAcumuladamenteXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorPensaoQuadroAuxiliarXml(docLocal, modelCalculo);

            this.AtualizaTotalizadorOutrosQuadroAuxiliarXml(docLocal, modelCalculo);

            // Runs last. It is the only step that writes without first checking that its element
            // exists or has children.
            this.AtualizarTotalizadorRendIsento(docLocal, modelCalculo);
        }

        private void AtualizaTotalizadorInformeXml(XElement docLocal, ReceitaXmlModel model)
        {
            // The guard is false when no element named colecaoRendPJTitular exists, or when it has
            // no child elements. The ?. and ?? false turn the missing case into false instead of
            // an exception. Matching compares LocalName only, so namespaces are ignored, and
            // FirstOrDefault takes the first match in document order.
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular")?.Elements().Any() ?? false)
            {
                // Each line repeats the same lookup, so all five writes land on that first match.
                // Attributes(...).FirstOrDefault().SetValue only replaces an attribute that is
                // already present and never adds one. The element must therefore already carry all
                // five attributes, and XAttribute.SetValue needs a non-null value.
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular").Attributes("niMaiorFontePagadora").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJTitularXml.NiMaiorFontePagadora);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular").Attributes("totaisContribuicaoPrevOficial").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJTitularXml.TotaisContribuicaoPrevOficial);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular").Attributes("totaisDecimoTerceiro").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJTitularXml.TotaisDecimoTerceiro);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular").Attributes("totaisImpostoRetidoFonte").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJTitularXml.TotaisImpostoRetidoFonte);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJTitular").Attributes("totaisRendRecebidoPJ").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJTitularXml.TotaisRendRecebidoPJ);
            }

            // This block reads RendIsentosXmlModel, a different part of the model from the two
            // colecaoRendPJ blocks around it, yet it runs inside this step.
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "parcIsentaAposentadoriaQuadroAuxiliar")?.Elements().Any() ?? false)
            {
                // RendIsentosXmlModel is read with ?. here, while the other steps dereference it
                // directly.
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "parcIsentaAposentadoriaQuadroAuxiliar").Attributes("totais").FirstOrDefault().SetValue(model.RendIsentosXmlModel?.ParcIsentaAposentadoriaQuadroAuxiliar.Totais);
            }

            // Same five attributes as the titular block. They are taken from
            // ColecaoRendPJDependente instead of ColecaoRendPJTitularXml.
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente")?.Elements().Any() ?? false)
            {
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente").Attributes("niMaiorFontePagadora").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJDependente.NiMaiorFontePagadora);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente").Attributes("totaisContribuicaoPrevOficial").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJDependente.TotaisContribuicaoPrevOficial);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente").Attributes("totaisDecimoTerceiro").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJDependente.TotaisDecimoTerceiro);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente").Attributes("totaisImpostoRetidoFonte").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJDependente.TotaisImpostoRetidoFonte);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendPJDependente").Attributes("totaisRendRecebidoPJ").FirstOrDefault().SetValue(model.RendaPJXml.ColecaoRendPJDependente.TotaisRendRecebidoPJ);
            }
        }

        /// <summary>
        /// Copies seven totals from model.Pagamento onto the first pagamentos element, only when it
        /// has children. SetValue is used, so each attribute must already exist.
        /// </summary>
        private void AtualizaTotalizadorPagamentoXml(XElement docLocal, ReceitaXmlModel model)
        {
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos")?.Elements().Any() ?? false)
            {
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalContribEmpregadoDomestico").FirstOrDefault().SetValue(model.Pagamento.TotalContribEmpregadoDomestico);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalContribuicaoPreviPrivada").FirstOrDefault().SetValue(model.Pagamento.TotalContribuicaoPreviPrivada);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalContribuicaoFunpresp").FirstOrDefault().SetValue(model.Pagamento.TotalContribuicaoFunpresp);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalDeducoesInstrucao").FirstOrDefault().SetValue(model.Pagamento.TotalDeducoesInstrucao);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalDespesasMedicas").FirstOrDefault().SetValue(model.Pagamento.TotalDespesasMedicas);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalPensao").FirstOrDefault().SetValue(model.Pagamento.TotalPensao);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pagamentos").Attributes("totalPensaoCartoral").FirstOrDefault().SetValue(model.Pagamento.TotalPensaoCartoral);
            }
        }

        /// <summary>
        /// First step run by AtualizaTotalizador. It copies three values from model.Bens onto the
        /// first bens element.
        /// </summary>
        private void AtualizaTotalizadorBensXml(XElement docLocal, ReceitaXmlModel model)
        {
            // An absent bens element, or one with no child elements, is left as it is.
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "bens")?.Elements().Any() ?? false)
            {
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "bens").Attributes("totalExercicioAnterior").FirstOrDefault().SetValue(model.Bens.TotalExercicioAnterior);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "bens").Attributes("totalExercicioAtual").FirstOrDefault().SetValue(model.Bens.TotalExercicioAtual);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "bens").Attributes("totalItens").FirstOrDefault().SetValue(model.Bens.TotalItens);
            }
        }

        /// <summary>
        /// Updates only the totais attribute of lucroRecebidoQuadroAuxiliar, taken from
        /// RendIsentosXmlModel.LucroRecebidoQuadroAuxiliar.
        /// </summary>
        private void AtualizaTotalizadorLucroRecebidoXml(XElement docLocal, ReceitaXmlModel model)
        {
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "lucroRecebidoQuadroAuxiliar")?.Elements().Any() ?? false)
            {
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "lucroRecebidoQuadroAuxiliar").Attributes("totais").FirstOrDefault().SetValue(model.RendIsentosXmlModel.LucroRecebidoQuadroAuxiliar.Totais);
            }
        }

        /// <summary>
        /// Same single-attribute pattern for rendSocioQuadroAuxiliar, from
        /// RendIsentosXmlModel.RendSocioQuadroAuxiliar.
        /// </summary>
        private void AtualizaTotalizadorRendSocioXml(XElement docLocal, ReceitaXmlModel model)
        {
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendSocioQuadroAuxiliar")?.Elements().Any() ?? false)
            {
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendSocioQuadroAuxiliar").Attributes("totais").FirstOrDefault().SetValue(model.RendIsentosXmlModel.RendSocioQuadroAuxiliar.Totais);
            }
        }

        private void AtualizaTotalizadorIndenizacaoXml(XElement docLocal, ReceitaXmlModel model)
        {
            if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "indenizacoesQuadroAuxiliar")?.Elements().Any() ?? false)
            {
                // The value written to totais is RendIsentosXmlModel.Indenizacoes itself, not the
                // Totais of a sub-table as in the sibling steps. AtualizarTotalizadorRendIsento
                // later writes the same value to the indenizacoes attribute of rendIsentos, so the
                // two attributes end up equal.
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "indenizacoesQuadroAuxiliar").Attributes("totais").FirstOrDefault().SetValue(model.RendIsentosXmlModel.Indenizacoes);
            }
        }

        /// <summary>
        /// For each of colecaoRendAcmTitular and colecaoRendAcmDependente that has children,
        /// overwrites thirteen collection totals and then refreshes values on every child element.
        /// A failure inside one child stops only that child. A TreatException while writing the
        /// titular totals reaches the outer catch, which skips the whole dependent block.
        /// </summary>
        private void AtualizaTotalizadorRendRecAcumuladamenteXml(XElement docLocal, ReceitaXmlModel model)
        {
            try
            {
                // Same existence-and-children guard as the other steps. Without it, the lookup in
                // the lines below would dereference null.
                if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular")?.Elements().Any() ?? false)
                {
                    // All thirteen totals are written before the child loop, so they are already
                    // in place if a child fails later. As elsewhere, SetValue requires each
                    // attribute to exist already.
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisRendRecebidos").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisRendRecebidos);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisImpostoRetidoFonte").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisImpostoRetidoFonte);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisContribuicaoPrevOficial").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficial);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisRendRecebidosExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisRendRecebidosExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisRendRecebidosAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisRendRecebidosAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisContribuicaoPrevOficialExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficialExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisContribuicaoPrevOficialAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficialAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisImpostoDevidoRRA").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisImpostoDevidoRRA);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisImpostoRetidoFonteExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisImpostoRetidoFonteExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisImpostoRetidoFonteAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisImpostoRetidoFonteAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisPensaoAlimenticia").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisPensaoAlimenticia);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisPensaoAlimenticiaExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisPensaoAlimenticiaExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Attributes("totaisPensaoAlimenticiaAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmTitular.TotaisPensaoAlimenticiaAjuste);

                    // Visits the direct children of colecaoRendAcmTitular. Each child's
                    // niFontePagadora attribute is the key that joins it to a model item.
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmTitular").Elements().ForEach(x =>
                    {
                        try
                        {
                            // Picks the model item whose NiFontePagadora equals the child's
                            // niFontePagadora string. If keys repeat, the first model item wins.
                            // If ColecaoRendAcmTitular or its item list is null, or nothing
                            // matches, colecaoItem is null. For example, a child with key "A"
                            // against model items "B" and "C" gets null.
                            var colecaoItem = model.RendRecebidoAcumulado.ColecaoRendAcmTitular?.ColecaoRendAcmItems?.FirstOrDefault(y => y.NiFontePagadora == x.Attribute("niFontePagadora").Value);

                            // SetAttributeValue adds the attribute when absent and removes it when
                            // the value is null. With no matching item, rendRecebidos and
                            // pensaoAlimenticia are therefore dropped from the child instead of
                            // keeping old numbers.
                            x.SetAttributeValue("rendRecebidos", colecaoItem?.RendRecebidos);
                            // pensaoAlimenticia gets the same
                            // PensaoAlimenticiaQuadroAuxiliar.Totais that is written to the nested
                            // table on the next statement, so the child and its table agree.
                            x.SetAttributeValue("pensaoAlimenticia", colecaoItem?.PensaoAlimenticiaQuadroAuxiliar?.Totais);

                            // Only the first pensaoAlimenticiaQuadroAuxiliar under this child is
                            // touched. The ?. skips children that have none.
                            x.Descendants().FirstOrDefault(y => y.Name.LocalName == "pensaoAlimenticiaQuadroAuxiliar")?.SetAttributeValue("totais", colecaoItem?.PensaoAlimenticiaQuadroAuxiliar?.Totais);

                        }
                        catch (TreatException t)
                        {
                            // Logs against the failing child element and moves on to the next
                            // child. The collection totals already written stay as they are.
                            t.LogException(x);
                        }
                    });
                }

                // Mirror of the titular block for colecaoRendAcmDependente, with the same thirteen
                // totals and the same child loop, read from ColecaoRendAcmDependente. It is
                // reached only if the titular block did not throw.
                if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente")?.Elements().Any() ?? false)
                {
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisRendRecebidos").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisRendRecebidos);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisImpostoRetidoFonte").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisImpostoRetidoFonte);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisContribuicaoPrevOficial").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficial);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisRendRecebidosExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisRendRecebidosExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisRendRecebidosAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisRendRecebidosAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisContribuicaoPrevOficialExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficialExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisContribuicaoPrevOficialAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficialAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisImpostoDevidoRRA").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisImpostoDevidoRRA);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisImpostoRetidoFonteExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisImpostoRetidoFonteExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisImpostoRetidoFonteAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisImpostoRetidoFonteAjuste);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisPensaoAlimenticia").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisPensaoAlimenticia);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisPensaoAlimenticiaExclusiva").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisPensaoAlimenticiaExclusiva);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Attributes("totaisPensaoAlimenticiaAjuste").FirstOrDefault().SetValue(model.RendRecebidoAcumulado.ColecaoRendAcmDependente.TotaisPensaoAlimenticiaAjuste);

                    // Same per-child join on niFontePagadora as in the titular loop, this time
                    // against the items of ColecaoRendAcmDependente.
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "colecaoRendAcmDependente").Elements().ForEach(x =>
                    {
                        try
                        {
                            // A null dependent collection, a null item list or no match gives
                            // colecaoItem null. The two attributes below are then removed from the
                            // child.
                            var colecaoItem = model.RendRecebidoAcumulado.ColecaoRendAcmDependente?.ColecaoRendAcmItems?.FirstOrDefault(y => y.NiFontePagadora == x.Attribute("niFontePagadora").Value);

                            x.SetAttributeValue("rendRecebidos", colecaoItem?.RendRecebidos);
                            x.SetAttributeValue("pensaoAlimenticia", colecaoItem?.PensaoAlimenticiaQuadroAuxiliar?.Totais);

                            x.Descendants().FirstOrDefault(y => y.Name.LocalName == "pensaoAlimenticiaQuadroAuxiliar")?.SetAttributeValue("totais", colecaoItem?.PensaoAlimenticiaQuadroAuxiliar?.Totais);
                        }
                        catch (TreatException t)
                        {
                            t.LogException(x);
                        }
                    });
                }
            }
            catch (TreatException t)
            {
                // Writes an Info entry naming this section, then logs the exception with
                // model.Pagamento as its argument. The exception is swallowed, so
                // AtualizaTotalizador goes on to AtualizaTotalizadorPensaoQuadroAuxiliarXml.
                Log.Create(EnumTipoLog.Info, "Tag de RendAcum");
                t.LogException(model.Pagamento);
            }
        }
        /// <summary>
        /// Writes four totals from RendIsentosXmlModel.PensaoQuadroAuxiliar onto the first
        /// pensaoQuadroAuxiliar element, when that element has children.
        /// </summary>
        private void AtualizaTotalizadorPensaoQuadroAuxiliarXml(XElement docLocal, ReceitaXmlModel model)
        {
            try
            {
                if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pensaoQuadroAuxiliar")?.Elements().Any() ?? false)
                {
                    // This step uses SetAttributeValue instead of SetValue. A missing attribute is
                    // created, and a null total removes its attribute instead of throwing.
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pensaoQuadroAuxiliar").SetAttributeValue("totais", model.RendIsentosXmlModel.PensaoQuadroAuxiliar.Totais);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pensaoQuadroAuxiliar").SetAttributeValue("totalPrevidenciaOficialTitular", model.RendIsentosXmlModel.PensaoQuadroAuxiliar.TotalPrevidenciaOficialTitular);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pensaoQuadroAuxiliar").SetAttributeValue("totalRendimento", model.RendIsentosXmlModel.PensaoQuadroAuxiliar.TotalRendimento);
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "pensaoQuadroAuxiliar").SetAttributeValue("totalPrevidenciaOficialDependentes", model.RendIsentosXmlModel.PensaoQuadroAuxiliar.TotalPrevidenciaOficialDependentes);
                }
            }
            catch (TreatException t)
            {
                // Same log-and-continue handling as the other caught steps, labelled for this
                // section.
                Log.Create(EnumTipoLog.Info, "Tag de PensaoProventos");
                t.LogException(model.Pagamento);
            }
        }

        /// <summary>
        /// Writes only totais on outrosQuadroAuxiliar, from
        /// RendIsentosXmlModel.OutrosQuadroAuxiliar. A null value removes the attribute.
        /// </summary>
        private void AtualizaTotalizadorOutrosQuadroAuxiliarXml(XElement docLocal, ReceitaXmlModel model)
        {
            try
            {
                if (docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "outrosQuadroAuxiliar")?.Elements().Any() ?? false)
                {
                    docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "outrosQuadroAuxiliar").SetAttributeValue("totais", model.RendIsentosXmlModel.OutrosQuadroAuxiliar.Totais);
                }
            }
            catch (TreatException t)
            {
                // Logs and swallows the exception, so the final step,
                // AtualizarTotalizadorRendIsento, still runs.
                Log.Create(EnumTipoLog.Info, "Tag de Outros");
                t.LogException(model.Pagamento);
            }
        }

        /// <summary>
        /// Writes seven attributes on the first rendIsentos element straight from
        /// RendIsentosXmlModel. It does not read back the totals that earlier steps wrote into the
        /// XML. It runs even when those sub-table steps skipped their elements.
        /// </summary>
        private void AtualizarTotalizadorRendIsento(XElement docLocal, ReceitaXmlModel model)
        {
            try
            {
                // There is no children check here. SetAttributeValue adds each attribute if
                // missing and removes it if the model value is null.
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("pensao", model.RendIsentosXmlModel.Pensao);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("total", model.RendIsentosXmlModel.Total);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("outros", model.RendIsentosXmlModel.Outros);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("parcIsentaAposentadoria", model.RendIsentosXmlModel.ParcIsentaAposentadoria);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("indenizacoes", model.RendIsentosXmlModel.Indenizacoes);
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("lucroRecebido", model.RendIsentosXmlModel.LucroRecebido);
                // The rendSocio attribute is filled from RendimentoSocio, whose name differs from
                // the attribute.
                docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "rendIsentos").SetAttributeValue("rendSocio", model.RendIsentosXmlModel.RendimentoSocio);
            }
            catch (TreatException t)
            {
                // Logs with this section's label and ends the run normally, so AtualizaTotalizador
                // returns to its caller.
                Log.Create(EnumTipoLog.Info, "Tag de RendIsentos");
                t.LogException(model.Pagamento);
            }
        }
    }
}
