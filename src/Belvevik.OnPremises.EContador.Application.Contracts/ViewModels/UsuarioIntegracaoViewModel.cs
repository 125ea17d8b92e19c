/*
 * Carries an integration id and code, a StatusIntegracao status, and Situacao, which is typed as
 * ComandoIntegracao rather than as a status value.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Application.Contracts.ViewModels
{
    public class UsuarioIntegracaoViewModel
    {
        public int IntegracaoId { get; set; }
        public string Codigo { get; set; }
        public StatusIntegracao Status { get; set; }
        public ComandoIntegracao Situacao { get; set; }
    }
}
