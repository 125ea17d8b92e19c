/*
 * Groups the values sent to confirm a vacation schedule, pairing an abono with two date ranges of
 * type ApiPrevisaoFeriasAquisitivo.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias
{
    public class ApiFeriasConfirmarRequest
    {
        public int Id { get; set; }
        /// <summary>
        /// Abono, Usufruido and Aquisitivo are created at construction, so callers can set their
        /// members without first assigning the objects.
        /// </summary>
        public ApiFeriasConfirmarAbono Abono { get; set; } = new ApiFeriasConfirmarAbono();
        public ApiPrevisaoFeriasAquisitivo Usufruido { get; set; } = new ApiPrevisaoFeriasAquisitivo();
        public int Adiantamento13 { get; set; }
        public ApiPrevisaoFeriasAquisitivo Aquisitivo { get; set; } = new ApiPrevisaoFeriasAquisitivo();
        public string Pagamento { get; set; }
        public string Observacoes { get; set; }
    }
}
