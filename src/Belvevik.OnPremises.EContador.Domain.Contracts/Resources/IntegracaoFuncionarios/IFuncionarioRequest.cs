/*
 * Declares builders that turn one IntegracaoFuncionario into a request view model for each action:
 * afastar, cadastro, demitir and excluir.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoFuncionarios
{
    public interface IFuncionarioRequest
    {
        ApiFuncionariosAfastarRequest RetornarFuncionarioAfastarRequest(IntegracaoFuncionario funcionario);
        /// <summary>
        /// Only the cadastro builder also takes a ProempConfig.
        /// </summary>
        ApiFuncionariosCadastroRequest RetornarFuncionarioCadastroRequest(ProempConfig proempConfig, IntegracaoFuncionario funcionario);
        ApiFuncionariosDemitirRequest RetornarFuncionarioDemitirRequest(IntegracaoFuncionario funcionario);
        /// <summary>
        /// Excluir reuses the ApiFuncionariosCadastroRequest type rather than a type of its own.
        /// </summary>
        ApiFuncionariosCadastroRequest RetornarFuncionarioExcluirRequest(IntegracaoFuncionario funcionario);
    }
}
