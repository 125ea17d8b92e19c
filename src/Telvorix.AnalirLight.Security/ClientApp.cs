using System.Configuration;

namespace Telvorix.AnalirLight.Security
{
    /// <summary>
    /// Addresses of the maker's APIs and of the OpenID Connect sign-in server, and this client's registration there,
    /// read from the program's settings.
    /// </summary>
    public static class ClientApp
    {
        public static string DeclaracaoURL => Setting("Telvorix.DeclaracaoUrl");
        public static string DadosUsuarioUrl => Setting("Telvorix.DadosUsuarioUrl");
        public static string Authority => Setting("Telvorix.Authority").TrimEnd('/');
        public static string CLIENT_ID => Setting("Telvorix.ClientId");
        public static string SCOPE => Setting("Telvorix.Scope");
        public static string REDIRECT_URI => Setting("Telvorix.RedirectUri");

        public static string AuthorizeEndpoint => Authority + "/connect/authorize";
        public static string TokenEndpoint => Authority + "/connect/token";
        public static string RevocationEndpoint => Authority + "/connect/revocation";
        public static string UserInfoEndpoint => Authority + "/connect/userinfo";

        private static string Setting(string key) => ConfigurationManager.AppSettings[key];
    }
}
