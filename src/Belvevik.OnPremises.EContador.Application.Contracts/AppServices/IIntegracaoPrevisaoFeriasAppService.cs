/*
 * Declares two asynchronous, cancellable entry points, Execute and ExecuteAutomacao, for the
 * vacation-forecast integration, each taking only a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface IIntegracaoPrevisaoFeriasAppService
    {
        Task Execute(CancellationToken cancellationToken);
        Task ExecuteAutomacao(CancellationToken cancellationToken);
    }
}
