namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    /// <summary>
    /// Sucesso, Falha, Ok and NaoIniciado all equal Integrado (1); Erro equals ErroInclusao (3).
    /// </summary>
    public enum StatusIntegracao
    {
        NaoIntegrado,

        Integrado,

        ErroAtualizacao,

        ErroInclusao,

        ErroExclusao,

        RespostaVazia,
        ErroConexao,
        NotificacaoEnviada,
        // Outros nomes usados pelo código: o sucesso de RetornoIntegracao (NaoIniciado) é o que os outros comparam como Sucesso/Falha/Ativo.
        NaoIniciado = Integrado, Sucesso = Integrado, Ok = Integrado, Processado = Integrado, Ativo = Integrado, Falha = Integrado, Erro = ErroInclusao
    }
}
