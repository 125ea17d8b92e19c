/*
 * Application service contract that runs a command and manages remote declarations, including
 * deletion of a declaration file by Id.
 */
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.UI;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Services
{
    public interface IAppService<TCommand>
        where TCommand : ICommand
    {
        Task ExecuteAsync(TCommand command);
        Task GetAllDeclaracaoFromAzure();
        Task<bool> DeleteDeclaracaoArquivo(int declaracaoId);
    }
}
