/*
 * Cached login data including a refresh token; Id is fixed at login, so every instance carries the
 * same Id.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LoginSensitiveInfoModel :
        IntegraCacheModel
    {
        public override string Id => "login";

        public string Login { get; set; }

        public string NumeroCol { get; set; }

        public string RefreshToken { get; set; }
    }
}
