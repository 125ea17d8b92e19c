/*
 * Computes the totals of the exempt-income auxiliary tables inside a ReceitaXmlModel. Calcular
 * visits six tables in a fixed order and calls a private method for each one whose item list is
 * present. Each method sums its table and writes the result into Totais or related total
 * properties. The retirement table also pulls annual sums from the holder and dependent
 * accumulated-income collections of the same model. Every method catches and logs its own
 * TreatException, so one failing table does not prevent the later ones from being computed.
 */
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.RendIsento;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class RendIsentoService : Singleton<RendIsentoService>
    {
        /// <summary>
        /// Each helper handles its own TreatException, so the outer catch covers only those raised
        /// while evaluating the null checks here. Tables with a null item list keep their previous
        /// totals.
        /// </summary>
        public void Calcular(ReceitaXmlModel model)
        {
            try
            {
                // Retirement runs first. It is the only helper that needs the whole
                // ReceitaXmlModel, because it reads RendRecebidoAcumulado, while the pension and
                // other-table helpers take just RendIsentosXmlModel.
                if (model.RendIsentosXmlModel.ParcIsentaAposentadoriaQuadroAuxiliar.ParcIsentaAposQuadroAuxItem != null)
                    this.CalculaIsentoAposentadoria(model);
                if (model.RendIsentosXmlModel.LucroRecebidoQuadroAuxiliar.LucroRecebidoItem != null)
                    this.CalcularLucroRecebido(model);
                if (model.RendIsentosXmlModel.RendSocioQuadroAuxiliar.RendSocioQuadroAuxiliarItem != null)
                    this.CalcularRendimentoSocio(model);
                if (model.RendIsentosXmlModel.IndenizacaoQuadroAuxiliar.IndenizacaoQuadroAuxiliarItem != null)
                    this.CalcularIndenizacao(model);
                if (model.RendIsentosXmlModel.PensaoQuadroAuxiliar.PensaoQuadroAuxiliarItem != null)
                    this.CalcularPensaoProventos(model.RendIsentosXmlModel);
                // The early return skips only the final table, so it is equivalent to guarding the
                // last call.
                if (model.RendIsentosXmlModel.OutrosQuadroAuxiliar.OutrosQuadroAuxiliarItems == null)
                return;
                this.CalcularOutrosQuadroAuxiliar(model.RendIsentosXmlModel);            
            }
            catch (TreatException ex)
            {
                // Logs a fixed message at Info level, then passes the exempt-income model to
                // LogException as context.
                Log.Create(EnumTipoLog.Info, "Calculo RendIsento");
                ex.LogException(model.RendIsentosXmlModel);
            }
        }

        private void CalcularLucroRecebido(ReceitaXmlModel model)
        {
            try
            {
                // The null-conditional call means a null sum leaves Totais null. Unlike the
                // retirement, pension and other tables, this result is not passed through
                // TreatDecimalValue. The same applies to the partner and indemnity totals below.
                model.RendIsentosXmlModel.LucroRecebidoQuadroAuxiliar.Totais = model.RendIsentosXmlModel.LucroRecebidoQuadroAuxiliar.SomarValor()?.ToString();
            }
            catch (TreatException ex)
            {
                // Three helpers use this same message text, so the log line alone does not say
                // which table failed.
                Log.Create(EnumTipoLog.Info, "Calculo Informe");
                ex.LogException(model.RendIsentosXmlModel);
            }
        }

        private void CalcularRendimentoSocio(ReceitaXmlModel model)
        {
            try
            {
                model.RendIsentosXmlModel.RendSocioQuadroAuxiliar.Totais = model.RendIsentosXmlModel.RendSocioQuadroAuxiliar.SomarValor()?.ToString();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Informe");
                ex.LogException(model.RendIsentosXmlModel);
            }
        }

        private void CalcularIndenizacao(ReceitaXmlModel model)
        {
            try
            {
                model.RendIsentosXmlModel.IndenizacaoQuadroAuxiliar.Totais = model.RendIsentosXmlModel.IndenizacaoQuadroAuxiliar.SomarValor()?.ToString();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Informe");
                ex.LogException(model.RendIsentosXmlModel);
            }
        }

        private void CalculaIsentoAposentadoria(ReceitaXmlModel model)
        {
            try
            {
                // The dependent and holder amounts come from the accumulated-income collections,
                // not from this table, and either may be null.
                decimal? parcIsentaDependente = model.RendRecebidoAcumulado.ColecaoRendAcmDependente.SomarParcIsenta65Anual();
                decimal? parcIsentaTitular = model.RendRecebidoAcumulado.ColecaoRendAcmTitular.SomarParcIsenta65Anual();

                // A missing side counts as zero, so the result is never null. A null dependent sum
                // with a holder sum of 1200.50 gives 1200.50, and two null sums give 0.
                decimal? parcIsentaAcumulado = (parcIsentaDependente ?? 0) + (parcIsentaTitular ?? 0);

                // The accumulated amount is passed into the table's SomarValor. The string result
                // then goes through TreatDecimalValue before it is stored.
                model.RendIsentosXmlModel.ParcIsentaAposentadoriaQuadroAuxiliar.Totais =
                    (model.RendIsentosXmlModel.ParcIsentaAposentadoriaQuadroAuxiliar
                        .SomarValor(parcIsentaAcumulado)?.ToString()).TreatDecimalValue();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Isento Aposentadoria");
                ex.LogException(model.RendIsentosXmlModel);
            }
        }

        private void CalcularPensaoProventos(RendIsentosXmlModel model)
        {
            try
            {
                model.PensaoQuadroAuxiliar.Totais = model.PensaoQuadroAuxiliar.SomarValor().ToString().TreatDecimalValue();
                model.PensaoQuadroAuxiliar.TotalPrevidenciaOficialTitular = model.PensaoQuadroAuxiliar.SomarValorPrevidenciaOficialTit().ToString().TreatDecimalValue();
                model.PensaoQuadroAuxiliar.TotalPrevidenciaOficialDependentes = model.PensaoQuadroAuxiliar.SomarValorPrevidenciaOficialDepend().ToString().TreatDecimalValue();
                // Copies Totais after it is assigned above. This line must stay after that
                // assignment, or TotalRendimento would get the previous value.
                model.PensaoQuadroAuxiliar.TotalRendimento = model.PensaoQuadroAuxiliar.Totais;
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Pensao Proventos");
                ex.LogException(model);
            }
        }

        private void CalcularOutrosQuadroAuxiliar(RendIsentosXmlModel model)
        {
            try
            {
                // Unlike the socio and indemnity helpers, this calls ToString without a
                // null-conditional, then passes the result through TreatDecimalValue.
                model.OutrosQuadroAuxiliar.Totais = model.OutrosQuadroAuxiliar.SomarValor().ToString().TreatDecimalValue();
            }
            catch (TreatException ex)
            {
                Log.Create(EnumTipoLog.Info, "Calculo Outros Quadro Auxiliar");
                ex.LogException(model);
            }
        }
    }
}
