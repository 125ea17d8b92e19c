/*
 * Declares a single asynchronous, cancellable Execute method that SenderAppService implements for
 * every command type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public interface ISenderAppService
    {
        Task Execute(CancellationToken cancellationToken); 
    }
}
