/*
 * Adds no members; only distinguishes this sender service by type.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoNotificacaoDeRescisaoAppService : ISenderAppService
    {
    }
}
