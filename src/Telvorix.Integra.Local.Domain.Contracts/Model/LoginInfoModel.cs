/*
 * Plain pair of Login and NumeroCol strings.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LoginInfoModel
    {
        public string Login { get; set; }

        public string NumeroCol { get; set; }
    }
}
