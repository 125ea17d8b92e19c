/*
 * Fills in the aggregate totals of an accumulated-income model, handling the holder collection and
 * the dependent collection in the same way. CalculaColecao is the entry point: it checks each
 * collection's item list and calls the matching private method, holder first. Each private method
 * asks the collection for thirteen sums, turns each into a string and passes it through
 * TreatDecimalValue before storing it in the matching Totais property. A TreatException stops the
 * remaining assignments for that collection and is logged with the collection. It is not rethrown,
 * so the caller sees no failure.
 */
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendAcumulado;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    /// <summary>
    /// Instances come from the Singleton base. The class holds no fields, so all state lives in the
    /// model passed to each call.
    /// </summary>
    public class RendAcumuladamenteService : Singleton<RendAcumuladamenteService>
    {
        /// <summary>
        /// Mutates the model in place and returns nothing. A collection whose item list is null is
        /// skipped and keeps its Totais properties as they were. The two collections are
        /// independent, so a missing holder list does not stop the dependent totals.
        /// </summary>
        public void CalculaColecao(RendAcumXmlModel model)
        {
            // Only the item list is tested here. ColecaoRendAcmTitular itself is dereferenced, so
            // the model must carry both collection objects.
            if (model.ColecaoRendAcmTitular.ColecaoRendAcmItems != null)
                this.CalculaColecaoItemTitular(model);
            // This is written as an early return, but it acts as a plain condition because the
            // dependent call is the last step.
            if (model.ColecaoRendAcmDependente.ColecaoRendAcmItems == null)
                return;
            this.CalculaColecaoItemDependente(model);
        }

        /// <summary>
        /// The order of the assignments matters only on failure. For example, a TreatException from
        /// the fifth sum leaves the first four totals set and the last nine untouched.
        /// </summary>
        private void CalculaColecaoItemTitular(RendAcumXmlModel model)
        {
            try
            {
                // Every line follows the same pattern: sum, convert to string, pass through
                // TreatDecimalValue, store. A new total should follow it so that all Totais fields
                // are produced the same way.
                model.ColecaoRendAcmTitular.TotaisRendRecebidos = model.ColecaoRendAcmTitular.SomarValorRendRecebido().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisImpostoRetidoFonte = model.ColecaoRendAcmTitular.SomarImpostoRetidoFonte().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficial = model.ColecaoRendAcmTitular.SomarContribuicaoPrevOficial().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisRendRecebidosExclusiva = model.ColecaoRendAcmTitular.SomarRendimentoRecebidoExclusivo().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisRendRecebidosAjuste = model.ColecaoRendAcmTitular.SomarRendimentoRecebidoAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficialExclusiva = model.ColecaoRendAcmTitular.SomarContribuicaoProvOficialExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisContribuicaoPrevOficialAjuste = model.ColecaoRendAcmTitular.SomarContribuicaoProvOficialAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisImpostoDevidoRRA = model.ColecaoRendAcmTitular.SomarImpostoDevidoRRA().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisImpostoRetidoFonteExclusiva = model.ColecaoRendAcmTitular.SomarImpostoRetidoFonteExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisImpostoRetidoFonteAjuste = model.ColecaoRendAcmTitular.SomarImpostoRetidoFonteAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisPensaoAlimenticia = model.ColecaoRendAcmTitular.SomarPensaoAlimenticia().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisPensaoAlimenticiaExclusiva = model.ColecaoRendAcmTitular.SomarPensaoAlimenticiaExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmTitular.TotaisPensaoAlimenticiaAjuste = model.ColecaoRendAcmTitular.SomarPensaoAlimenticiaAjuste().ToString().TreatDecimalValue();
            }
            catch (TreatException ex)
            {
                // Logged at Error level with the method name. LogException is then given the
                // holder collection as context.
                Log.Create(EnumTipoLog.Error, "Erro ao calcular CalculaColecaoItemTitular:" + ex.ToString());
                ex.LogException(model.ColecaoRendAcmTitular);
            }
        }

        /// <summary>
        /// Mirrors the holder method over ColecaoRendAcmDependente, with the same thirteen totals.
        /// It has the same partial-result behaviour when a TreatException occurs.
        /// </summary>
        private void CalculaColecaoItemDependente(RendAcumXmlModel model)
        {
            try
            {
                model.ColecaoRendAcmDependente.TotaisRendRecebidos = model.ColecaoRendAcmDependente.SomarValorRendRecebido().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisImpostoRetidoFonte = model.ColecaoRendAcmDependente.SomarImpostoRetidoFonte().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficial = model.ColecaoRendAcmDependente.SomarContribuicaoPrevOficial().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisRendRecebidosExclusiva = model.ColecaoRendAcmDependente.SomarRendimentoRecebidoExclusivo().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisRendRecebidosAjuste = model.ColecaoRendAcmDependente.SomarRendimentoRecebidoAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficialExclusiva = model.ColecaoRendAcmDependente.SomarContribuicaoProvOficialExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisContribuicaoPrevOficialAjuste = model.ColecaoRendAcmDependente.SomarContribuicaoProvOficialAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisImpostoDevidoRRA = model.ColecaoRendAcmDependente.SomarImpostoDevidoRRA().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisImpostoRetidoFonteExclusiva = model.ColecaoRendAcmDependente.SomarImpostoRetidoFonteExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisImpostoRetidoFonteAjuste = model.ColecaoRendAcmDependente.SomarImpostoRetidoFonteAjuste().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisPensaoAlimenticia = model.ColecaoRendAcmDependente.SomarPensaoAlimenticia().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisPensaoAlimenticiaExclusiva = model.ColecaoRendAcmDependente.SomarPensaoAlimenticiaExclusiva().ToString().TreatDecimalValue();
                model.ColecaoRendAcmDependente.TotaisPensaoAlimenticiaAjuste = model.ColecaoRendAcmDependente.SomarPensaoAlimenticiaAjuste().ToString().TreatDecimalValue();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Error, "Erro ao calcular CalculaColecaoItemDependente:" + ex.ToString());
                ex.LogException(model.ColecaoRendAcmDependente);
            }
        }
    }
}
