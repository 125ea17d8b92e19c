namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum FeriasStatus
    {
        AguardandoConfirmacao,
        AgendamentoConfirmado,
        AgendamentoExcluido,
        FeriasConfirmadas,
        FeriasCanceladas,
        FeriasAnuladas
    }
}
