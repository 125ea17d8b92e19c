/*
 * Date filter choices; All, LastDays and Today alias the three base values.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Enum
{
    public enum DateSelection
    {
        Todos = 0,
        AfterDays = 1,
        CurrentDay = 2,
        All = Todos, LastDays = AfterDays, Today = CurrentDay
    }
}
