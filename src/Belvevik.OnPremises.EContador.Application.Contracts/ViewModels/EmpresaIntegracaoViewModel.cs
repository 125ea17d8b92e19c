/*
 * Mirrors EmpresaIntegracao for AutoMapper: an integer id, string Proemp and company codes, and
 * the ComandoIntegracao command value.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Application.Contracts.ViewModels
{
    public class EmpresaIntegracaoViewModel
    {
        public int EmpresaIntegracaoId { get; set; }
        public string ProempCodigo { get; set; }
        public string EmpresaCodigo { get; set; }
        public ComandoIntegracao IntegracaoComando { get; set; }
    }
}
