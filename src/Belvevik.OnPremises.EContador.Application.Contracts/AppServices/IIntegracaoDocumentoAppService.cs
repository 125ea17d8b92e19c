/*
 * Adds no members to ISenderAppService; exists as a distinct type.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoDocumentoAppService : ISenderAppService
    {
    }
}
