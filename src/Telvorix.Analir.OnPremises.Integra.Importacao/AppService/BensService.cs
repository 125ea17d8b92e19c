/*
 * Fills in the asset totals of a parsed declaration model. The two sums and the item count come
 * from the model's own asset section and are written back as strings on the same instance that is
 * returned.
 */
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class BensService : Singleton<BensService>
    {
        /// <summary>
        /// Calcula os totais dos bens declarados
        /// </summary>
        public ReceitaXmlModel CalculaTotalBens(ReceitaXmlModel model)
        {
            try
            {
                // With no item array the stored totals are left as they are. model.Bens itself
                // must not be null, since it is read before any check.
                if (model.Bens.BensItem != null)
                {
                    model.Bens.TotalExercicioAnterior = model.Bens?.CalculoTotalizadorExercicioAnterior().ToString();
                    model.Bens.TotalExercicioAtual = model.Bens?.CalculoTotalizadorExercicioAtual().ToString();
                    model.Bens.TotalItens = model.Bens?.CalculoTotaisBensInformados().ToString();
                }
            }
            catch (TreatException ex)
            {
                // Only TreatException is handled here. It is logged against model.Pagamento and
                // the model is still returned. Any other exception reaches the caller.
                Log.Create(EnumTipoLog.Info, "Calculo de Bens");
                ex.LogException(model.Pagamento);
            }
            return model;
        }
    }
}
