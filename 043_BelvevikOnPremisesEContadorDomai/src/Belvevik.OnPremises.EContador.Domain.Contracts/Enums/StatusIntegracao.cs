namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum StatusIntegracao
    {
        NaoIntegrado,

        Integrado,

        ErroAtualizacao,

        ErroInclusao,

        ErroExclusao,

        RespostaVazia
    }
}
