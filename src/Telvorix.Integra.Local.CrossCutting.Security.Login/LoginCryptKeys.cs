namespace Telvorix.Integra.Local.CrossCutting.Security.Login
{
    /// <summary>
    /// Chaves (hex, AES-256-GCM) compartilhadas pelo formulário de login (LoginFormHelper) e pelos handlers de login do
    /// Integra Local: o código de autorização é cifrado pelo formulário e decifrado pelo serviço; os parâmetros de login,
    /// o contrário. Os valores originais não estão no código; estes foram gerados para este build.
    /// </summary>
    public static class LoginCryptKeys
    {
        public const string AuthorizationCodeKey = "53f084b518cec48ac8e4e3526eb08600cb635d0e534e429506096227387f261d";
        public const string AuthorizationCodeIV = "ce1c76f861dcc8ca62febd2b";
        public const string LoginParametersKey = "589b8eae215b57b3a6269f05cdbd8ebe17ebc8975b07db3ad0c63cdb7db7f8e6";
        public const string LoginParametersIV = "78ce17f341adc8f1ce64fc1c";
    }
}
