/*
 * Declares building an ApiEmpresasRequest view model from one EmpresaIntegracao entity.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoEmpresa
{
    public interface IEmpresaRequest
    {
        ApiEmpresasRequest RetornarEmpresaRequest(EmpresaIntegracao empresa);
    }
}
