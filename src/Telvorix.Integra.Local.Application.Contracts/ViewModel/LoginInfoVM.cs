/*
 * A login name and its NumeroCol value, both as plain strings.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class LoginInfoVM
    {
        public string Login { get; set; }
        public string NumeroCol { get; set; }
    }
}
