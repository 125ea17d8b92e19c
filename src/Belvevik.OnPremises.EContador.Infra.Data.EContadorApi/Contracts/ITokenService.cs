/*
 * Gives the bearer token and tenant value for a CRM code and CNPJ pair. Clear takes a message.
 */
namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts
{
    public interface ITokenService
    {
        (string tokenContas, string tokenTennatCliente) GetToken(string codigoCrm, string cnpj);
        void Clear(string message);
    }
}
