/*
 * Holds two strings, LoginHost and LoginRedirect.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LoginParametersModel
    {
        public string LoginHost { get; set; }

        public string LoginRedirect { get; set; }
    }
}
