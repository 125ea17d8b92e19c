/*
 * Result of starting a Windows service, as three flags: installed, running and overall OK.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Health
{
    public class WindowsServiceStartResultVM
    {
        public bool Installed { get; set; }
        public bool Running { get; set; }
        public bool OK { get; set; }
    }
}
