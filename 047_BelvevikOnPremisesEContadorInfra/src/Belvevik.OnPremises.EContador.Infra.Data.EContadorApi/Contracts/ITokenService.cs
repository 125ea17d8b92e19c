namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts
{
    public interface ITokenService
    {
        (string token, string crmTenant) GetToken(string codigoCrm, string cnpj);
        void Clear(string message);
    }
}
