/*
 * Holds an abono's start date as unparsed text and its day count.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias
{
    public class ApiFeriasConfirmarAbono
    {
        public string Data { get; set; }
        public int Dias { get; set; }
    }
}
