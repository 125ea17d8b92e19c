/*
 * Three status codes with explicit values zero, one and ten.
 */
namespace Telvorix.AnalirLight.Core
{
    public enum ResponseSincronizadorStatus
    {
        UsuarioNaoPossuiPermissao = 0,
        /// <summary>
        /// Implicitly one, since it follows the zero above.
        /// </summary>
        UsuarioPossuiPermissao,
        Erro = 10
    }
}
