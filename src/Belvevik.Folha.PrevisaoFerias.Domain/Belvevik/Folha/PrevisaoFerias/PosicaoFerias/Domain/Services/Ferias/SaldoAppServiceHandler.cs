/*
 * The balance is the entitlement minus lost, rest and bonus days, floored at zero; for example, 30
 * − (6 + 20 + 10) = −6 gives 0.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class SaldoAppServiceHandler : ISaldoAppServiceHandler
    {
        public double RetornarSaldo(double diasDireito, double diasPerdido,
                                    double diasDescanso, double diasAbono)
        {
            var tmp =
                diasDireito - (diasPerdido + diasDescanso + diasAbono);
            return tmp < 0 ? 0 : tmp;
        }
    }
}
