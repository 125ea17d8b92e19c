/*
 * Adds nothing to ISenderAppService; gives it a distinct injectable type.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoCadastroAppService : ISenderAppService
    {
    }
}
