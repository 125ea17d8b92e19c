namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum FeriasStatus
    {
        AguardandoConfirmacao,
        AgendamentoConfirmado,
        AgendamentoExcluido,
        FeriasConfirmadas,
        FeriasCanceladas,
        FeriasAnuladas,
        // Outros nomes usados pelo código para os mesmos valores gravados no banco.
        NaoAnalisado = AguardandoConfirmacao, Pendente = AguardandoConfirmacao, Confirmado = AgendamentoConfirmado,
        /// <summary>
        /// Erro equals AgendamentoExcluido (2) and Finalizado equals FeriasConfirmadas (3);
        /// comparisons cannot tell them apart.
        /// </summary>
        Erro = AgendamentoExcluido, Finalizado = FeriasConfirmadas
    }
}
