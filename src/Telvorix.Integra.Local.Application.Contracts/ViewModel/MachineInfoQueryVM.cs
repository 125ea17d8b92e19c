/*
 * Parameterless query for machine information; the class has no members.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MachineInfoQueryVM
    {
    }
}
