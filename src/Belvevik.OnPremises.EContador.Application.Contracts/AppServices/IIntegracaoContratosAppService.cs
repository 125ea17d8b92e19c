/*
 * Declares one asynchronous, cancellable Execute entry point for the contracts integration, with
 * no arguments besides the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoContratosAppService
    {
        Task Execute(CancellationToken cancellationToken);
    }
}
