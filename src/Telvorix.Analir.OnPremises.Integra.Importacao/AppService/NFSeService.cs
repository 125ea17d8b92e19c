/*
 * Computes category totals for a payment model by filtering its payment items by code and writing
 * each sum back to the model as a treated decimal string. CalcularPagamento runs the filters in
 * sequence and uses EhDespesasMedicas for the one numeric-range group. The class is a singleton
 * with no state of its own. A TreatException is logged along with the payment data, and any other
 * exception propagates to the caller.
 */
using System.Linq;
using System.Security.Cryptography;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Pagamento;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class NFSeService : Singleton<NFSeService>
    {
        public void CalcularPagamento(ReceitaXmlModel model)
        {
            try
            {
                // With no item list, the method returns early and leaves every total unchanged.
                if (model.Pagamento.PagamentoItem == null)
                {
                    return;
                }

                // Codes are matched as exact strings, so "5" or "050" would not count toward code
                // "50". Two groups go through CalculoValorPago and the others through
                // CalculoTotalizadorPadrao.
                model.Pagamento.TotalContribEmpregadoDomestico = model.Pagamento.CalculoTotalizadorPadrao(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "50")).ToString().TreatDecimalValue();
                model.Pagamento.TotalContribuicaoPreviPrivada = model.Pagamento.CalculoValorPago(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "36" || x.Codigo == "38")).ToString().TreatDecimalValue();
                model.Pagamento.TotalContribuicaoFunpresp = model.Pagamento.CalculoValorPago(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "37")).ToString().TreatDecimalValue();
                model.Pagamento.TotalDeducoesInstrucao = model.Pagamento.CalculoTotalizadorPadrao(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "01" || x.Codigo == "02")).ToString().TreatDecimalValue();
                // This group is the only one matched numerically, so both "9" and "09" are
                // included.
                model.Pagamento.TotalDespesasMedicas = model.Pagamento.CalculoTotalizadorPadrao(model.Pagamento?.PagamentoItem.Where(x => EhDespesasMedicas(x.Codigo))).ToString().TreatDecimalValue();
                model.Pagamento.TotalPensao = model.Pagamento.CalculoTotalizadorPadrao(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "30" || x.Codigo == "31")).ToString().TreatDecimalValue();
                model.Pagamento.TotalPensaoCartoral = model.Pagamento.CalculoTotalizadorPadrao(model.Pagamento?.PagamentoItem.Where(x => x.Codigo == "33" || x.Codigo == "34")).ToString().TreatDecimalValue();
            }
            catch (TreatException e)
            {
                // Totals assigned before the exception keep their new values.
                Log.Create(EnumTipoLog.Info, "Calculo de Pagamento");
                e.LogException(model.Pagamento);
            }
        }

        /// <summary>
        /// Returns true for integers 9 through 22 or exactly 26, so "15" gives true and "23" gives
        /// false. Any parsing exception gives false.
        /// </summary>
        private bool EhDespesasMedicas(string codigo)
        {
            try
            {
                if((codigo.ExtractInteger() >= 9 && codigo.ExtractInteger() <= 22) || codigo.ExtractInteger() == 26)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
