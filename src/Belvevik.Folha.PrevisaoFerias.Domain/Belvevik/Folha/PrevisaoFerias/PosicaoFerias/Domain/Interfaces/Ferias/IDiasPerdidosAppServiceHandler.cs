/*
 * Contract for lost vacation days, computed either from month count, leave days, absences and
 * entitlement together, or from absences alone.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface IDiasPerdidosAppServiceHandler
    {
        double RetornarDiasPerdidos(int avos, double diasAfastados, double faltas, double diasDireito);
        double GetDiasPerdidosPorFalta(int avos, double faltas, double diasDireito);
    }
}
