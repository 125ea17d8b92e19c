/*
 * Carries only a Proemp code as a string, with no other properties or logic.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Application.Contracts.ViewModels
{
    public class IntegracaoCadastroViewModel
    {
        public string ProempCodigo { get; set; }
    }
}
