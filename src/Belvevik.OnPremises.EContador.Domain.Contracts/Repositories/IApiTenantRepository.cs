/*
 * Obtains a tenant token from a request, or resolves a tenant from CRM, CPF/CNPJ and an accounts
 * token.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiTenantRepository
    {
        string GetTenantToken(ApiTenantRequest token);
        string ReturnTenant(string url, string codigoCrm, string cpfCnpj, string tokenContas);
    }
}
