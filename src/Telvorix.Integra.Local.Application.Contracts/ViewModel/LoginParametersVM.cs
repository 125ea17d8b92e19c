/*
 * Login host and redirect target, kept as strings rather than Uri values.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class LoginParametersVM
    {
        public string LoginHost { get; set; }
        public string LoginRedirect { get; set; }
    }
}
