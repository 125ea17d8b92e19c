namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum FeriasComandos
    {
        None,
        ConfirmarAgendamento,
        ConfirmarFerias,
        CancelarFerias,
        ExcluirAgendamento,
        AnularAgendamento,
        // Outros nomes usados pelo código para os mesmos valores gravados no banco.
        Nenhum = None, Adicionar = None, Confirmar = ConfirmarAgendamento, Ferias = ConfirmarFerias,
        Cancelar = CancelarFerias, Excluir = ExcluirAgendamento, Anular = AnularAgendamento
    }
}
