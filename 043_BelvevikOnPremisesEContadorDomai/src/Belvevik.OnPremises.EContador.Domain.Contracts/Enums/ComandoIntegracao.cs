namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum ComandoIntegracao
    {
        NaoIntegrar,
        Integrar,
        Atualizar,
        Excluir,
        Afastar,
        Demitir
    }
}
