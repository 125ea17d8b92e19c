/*
 * An empty ISenderAppService specialization, resolvable as its own type.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoEventosAppService : ISenderAppService
    {
    }
}
