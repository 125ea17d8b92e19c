/*
 * Holds the JSON login response: a login name and a NumeroCol value.
 */
namespace Telvorix.Integra.Local.CrossCutting.Security.Login
{
    public class LoginInfo
    {
        public string Login { get; set; }

        public string NumeroCol { get; set; }
    }
}
