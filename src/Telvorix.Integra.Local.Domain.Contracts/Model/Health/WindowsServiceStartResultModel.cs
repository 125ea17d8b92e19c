/*
 * Result of a service start; OK is true only when Installed and Running are both true.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model.Health
{
    public class WindowsServiceStartResultModel
    {
        public bool Installed { get; set; }

        public bool Running { get; set; }

        public bool OK => Installed && Running;
    }
}
