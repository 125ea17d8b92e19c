/*
 * Declares one asynchronous, cancellable Execute entry point for the employees integration, with
 * no arguments besides the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoFuncionariosAppService
    {
        Task Execute(CancellationToken cancellationToken);
    }
}
