namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    /// <summary>
    /// Values follow declaration order, NaoIntegrar 0 to Automacao 7; reordering also shifts every
    /// alias below.
    /// </summary>
    public enum ComandoIntegracao
    {
        NaoIntegrar,
        Integrar,
        Atualizar,
        Excluir,
        Afastar,
        Demitir,
        Enviar,
        Automacao,
        // Outros nomes usados pelo código para os mesmos valores gravados no banco.
        NaoIntegrado = NaoIntegrar, Vazio = NaoIntegrar, Include = Integrar, incluir = Integrar,
        Update = Atualizar, Alterar = Atualizar, Exclude = Excluir, Afastado = Afastar, Demissao = Demitir, EnvioPrevisao = Enviar
    }
}
