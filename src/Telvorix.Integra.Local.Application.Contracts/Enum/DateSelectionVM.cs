namespace Telvorix.Integra.Local.Application.Contracts.Enum
{
    public enum DateSelectionVM
    {
        Todos,
        AfterDays,
        CurrentDay,
        PassadoDoSempre = Todos, PassadoRecente = AfterDays
    }
}
