/*
 * Contract computing the remaining vacation balance from entitled, lost, rest and bonus days.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface ISaldoAppServiceHandler
    {
        double RetornarSaldo(double diasDireito, double diasPerdido, double diasDescanso, double diasAbono);
    }
}
