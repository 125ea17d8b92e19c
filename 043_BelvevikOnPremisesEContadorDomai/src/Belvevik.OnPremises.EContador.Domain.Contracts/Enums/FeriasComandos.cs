namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum FeriasComandos
    {
        None,
        ConfirmarAgendamento,
        ConfirmarFerias,
        CancelarFerias,
        ExcluirAgendamento
    }
}
