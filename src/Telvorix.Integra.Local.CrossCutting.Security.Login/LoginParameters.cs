/*
 * Holds the JSON login parameters; both fields arrive encrypted and are decrypted after
 * deserialization.
 */
namespace Telvorix.Integra.Local.CrossCutting.Security.Login
{
    internal class LoginParameters
    {
        public string LoginHost { get; set; }

        public string LoginRedirect { get; set; }
    }
}
