/*
 * Contract for the remote employee API, with each call scoped by CRM code and CNPJ and returning a
 * string. Excluir reuses the cadastro request type, while leave and dismissal have their own
 * request types.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios
{
    public interface IApiFuncionariosRepository
    {
        string CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiFuncionariosCadastroRequest funcionarioRequest);
        string AfastarRetornar(string codigoCrm, string cnpj, ApiFuncionariosAfastarRequest funcionarioRequest);
        string Demitir(string codigoCrm, string cnpj, ApiFuncionariosDemitirRequest funcionarioRequest);
        string Excluir(string codigoCrm, string cnpj, ApiFuncionariosCadastroRequest funcionarioRequest);
    }
}
